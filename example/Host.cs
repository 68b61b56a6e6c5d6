// What the player's finger and eyes do in the console host: the joystick, frames, taps on buttons, and a look.
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Example
{
    public static class Host
    {
        /// <summary>
        /// Calls Engine.Frame once per frame, so a count of zero or less runs nothing.
        /// </summary>
        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Engine.Frame();
        }

        /// <summary>
        /// Returns false when there is no active Joystick, so the caller knows the direction was
        /// not applied.
        /// </summary>
        public static bool Stick(float x, float y)
        {
            var joystick = Object.FindObjectOfType<Joystick>();
            if (joystick == null) return false;
            joystick.Direction = new Vector2(x, y);
            return true;
        }

        public static bool Tap(string name)
        {
            // Matches the exact object name on an enabled Button. When names repeat, the first one
            // found wins, and inactive objects are never searched.
            var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name && b.enabled);
            // An exception from a listener is recorded in Engine.Errors and printed instead of
            // thrown, so Tap still reports that the button was found.
            try { button?.onClick.Invoke(); }
            catch (System.Exception e) { Engine.Errors.Add(e); System.Console.WriteLine($"Exception in tap {name}: {e}"); }
            return button != null;
        }

        public static string Look()
        {
            var objects = Engine.LiveObjects().Where(g => g.activeInHierarchy).ToList();
            var text = new StringBuilder();
            text.AppendLine($"scenes: {string.Join(", ", Engine.LoadedScenes)} (time scale {Time.timeScale})");
            text.AppendLine("buttons: " + string.Join(", ", objects.Where(g => g.GetComponent<Button>() != null).Select(g => g.name)));
            text.AppendLine("texts:");
            foreach (var g in objects)
            {
                // TMP_Text wins; plain Text is read only when there is no TMP_Text or its text is
                // null.
                var value = g.GetComponent<TMP_Text>()?.text ?? g.GetComponent<Text>()?.text;
                if (!string.IsNullOrEmpty(value)) text.AppendLine($"  {Path(g)}: {value}");
            }
            text.AppendLine("objects:");
            var game = typeof(EvnoLor.GameManager).Assembly;
            // Skips UI objects, which have a RectTransform, and keeps clones or objects that carry
            // a component from the assembly defining EvnoLor.GameManager.
            foreach (var g in objects.Where(g => !(g.transform is RectTransform) && (g.name.EndsWith("(Clone)") || g.GetComponents<Component>().Any(c => c.GetType().Assembly == game))))
                text.AppendLine($"  {Path(g)} {g.transform.position}");
            var playing = objects.Where(g => g.GetComponent<PlayableDirector>()?.playableGraph.IsPlaying() == true).Select(g => g.name);
            text.AppendLine("playing: " + string.Join(", ", playing));
            return text.ToString();
        }

        /// <summary>
        /// For Play under Panel under Canvas this gives "Canvas/Panel/Play".
        /// </summary>
        private static string Path(GameObject g) => g.transform.parent == null ? g.name : Path(g.transform.parent.gameObject) + "/" + g.name;
    }
}
