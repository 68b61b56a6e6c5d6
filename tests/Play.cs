/*
 * Test helpers that start the example game the way its Program does and then read or move live
 * objects. Boot resets the engine and the static game flags, seeds the saved level, coins and
 * followers, captures console output, registers and starts the scenes, and runs ten frames.
 * StartLevel builds on Boot by tapping the start button, and the other helpers assume one of the
 * two has already run. Because these statics are shared across the process, the assembly turns off
 * parallel test runs.
 */
using System.IO;
using System.Linq;
using Example;
using EvnoLor;
using EvnoLor.GameEnd;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts the game as the example does: a fresh engine, the example's scenes, Boot, frames.</summary>
    public static class Play
    {
        /// <summary>
        /// Replaced on every Boot, so Output holds only what was written since the latest Boot;
        /// reading Output before any Boot calls ToString on null and throws.
        /// </summary>
        private static StringWriter _output;

        public static string Output => _output.ToString();

        public static void Boot(int level = 0, int coins = 0, int followers = 0)
        {
            // These statics are set by hand so that values left by an earlier test in the same
            // process do not carry over into this one.
            Engine.Reset();
            GameManager.GameRunning = GameManager.CanAutoStartGame = false;
            GameManager.CurrentLevelId = GameEndManager.INIT_REWARD_ID = GameEndManager.INIT_PLAYER_COINS = 0;
            GameEndManager.INIT_VALUE = GameEndManager.INIT_GET_VALUE = 0;
            // The saved values are written before the scenes start so the title can read them; a
            // saved level of 7 loads the scene Level8.
            PlayerPrefs.SetInt(Globals.PLAYERPREFS_LEVEL, level);
            PlayerPrefs.SetInt(Globals.PLAYERPREFS_COIN, coins);
            PlayerPrefs.SetInt(Globals.PLAYERPREFS_FOLLOWER, followers);
            _output = new StringWriter();
            // The console is redirected before the scenes start, so messages logged during
            // start-up also end up in Output.
            System.Console.SetOut(_output);
            Scenes.Register();
            Scenes.Start();
            Host.Run(10);
        }

        public static PlayerController StartLevel(int level = 0, int coins = 0, int followers = 0)
        {
            Boot(level, coins, followers);
            // Fails the test if no button of that name could be tapped; the two extra frames let
            // the level begin before the player is read.
            Assert.True(Host.Tap("btnStartGame"));
            Host.Run(2);
            return GameManager.Instance.player;
        }

        /// <summary>
        /// Returns the T on the first live object with this name that has one; First throws when
        /// none does, which fails the test.
        /// </summary>
        public static T Find<T>(string name) where T : Component =>
            Engine.LiveObjects().Where(g => g.name == name).Select(g => g.GetComponent<T>()).First(c => c != null);

        /// <summary>Puts the player at a spot of the level and lets a frame see it there.</summary>
        public static void Teleport(Vector3 position, int frames = 1)
        {
            GameManager.Instance.player.transform.position = position;
            Host.Run(frames);
        }

        /// <summary>
        /// Reads the text under the third child of the level display, including inactive children;
        /// tests compare it with the player's level.
        /// </summary>
        public static string PlayerFlag() =>
            EvnoLor.UI.UIManager.Instance.levelDisplayer.transform.GetChild(2).GetComponentInChildren<UnityEngine.UI.Text>(true).text;

        public static void NoErrors() => Assert.Empty(Engine.Errors);
    }
}
