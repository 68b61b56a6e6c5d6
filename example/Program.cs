// The start: a console host that does Unity's part. It registers and builds the scenes, loads Boot and runs frames
// of 1/60 s as the player's finger and eyes type them: stick X Y, run N, tap NAME, look, quit.
using System;
using System.Globalization;

namespace Example
{
    /// <summary>
    /// Console host for the scenes. Input ends at quit or at end of input, where ReadLine returns
    /// null.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Scenes.Register();
            Scenes.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Repeated spaces are dropped, so a blank line yields no words and is skipped.
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                switch (words[0])
                {
                    // A wrong word count or a number that will not parse fails the guard and falls
                    // through to the usage line.
                    case "stick" when words.Length == 3 && Number(words[1], out var x) && Number(words[2], out var y):
                        if (!Host.Stick(x, y)) Console.WriteLine("no joystick in this scene");
                        break;
                    case "run" when words.Length == 2 && int.TryParse(words[1], out var frames):
                        Host.Run(frames);
                        break;
                    case "tap" when words.Length == 2:
                        if (!Host.Tap(words[1])) Console.WriteLine($"no active button {words[1]}");
                        break;
                    case "look":
                        Console.Write(Host.Look());
                        break;
                    case "quit":
                        return;
                    default:
                        Console.WriteLine("commands: stick X Y | run N | tap NAME | look | quit");
                        break;
                }
            }
        }

        /// <summary>
        /// Invariant culture makes "0.5" parse the same on any system locale. AllowThousands also
        /// takes "1,000" as 1000.
        /// </summary>
        private static bool Number(string word, out float value) =>
            float.TryParse(word, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);
    }
}
