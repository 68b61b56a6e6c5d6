/*
 * Covers the start-up path: booting the SDK and the title, the example Program's console commands,
 * the title's level progress and start button, pausing and going home from the main UI, and the
 * SDK service callbacks. Most tests boot through Play, while the console test resets the engine
 * and drives Program.Main with scripted input.
 */
using System.IO;
using System.Linq;
using ByteDance.Union;
using Example;
using EvnoLor;
using EvnoLor.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void Boot_initialises_the_sdk_and_loads_the_title()
        {
            Play.Boot();

            // Boot sets 60 fps and background running, logs a phone-state permission request,
            // creates both ads, and loads MainTitle with Level1 for level index 0.
            Assert.Equal(60, Application.targetFrameRate);
            Assert.True(Application.runInBackground);
            Assert.Contains("android.permission.READ_PHONE_STATE", Play.Output);
            Assert.NotNull(MelravanAdsManager.Instance.rewardedAd);
            Assert.NotNull(MelravanAdsManager.Instance.fullscreenAd);
            Assert.Equal(new[] { "MainTitle", "Level1" }, Engine.LoadedScenes);
            Play.NoErrors();
        }

        [Fact]
        public void The_example_answers_a_word_that_is_not_a_number_with_its_commands()
        {
            // Three input lines are fed in. Neither "run x" nor "stick a 1" has a number, so each
            // prints the command list once, giving two, and "quit" ends Main.
            Engine.Reset();
            var output = new StringWriter();
            System.Console.SetOut(output);
            System.Console.SetIn(new StringReader("run x\nstick a 1\nquit\n"));

            Program.Main();

            Assert.Equal(2, output.ToString().Split("commands: stick X Y").Length - 1);
        }

        [Fact]
        public void Title_loads_the_saved_level_and_tapping_start_begins_it()
        {
            // A saved level of 7 loads Level8. The progress bar shows 6F to 10F with the character
            // at x 200, the title camera is off and the game is not yet running.
            Play.Boot(level: 7);

            var title = Object.FindObjectOfType<MainTitle>();
            Assert.Equal(new[] { "MainTitle", "Level8" }, Engine.LoadedScenes);
            Assert.Equal("6F", title.levelProgress.startLevel.text);
            Assert.Equal("10F", title.levelProgress.endLevel.text);
            Assert.Equal(200f, title.levelProgress.character.anchoredPosition.x);
            Assert.False(title.mCamera.gameObject.activeSelf);
            Assert.False(GameManager.GameRunning);

            // One frame after tapping start, the title is unloaded, leaving Level8, and the
            // running flags are set.
            Assert.True(Host.Tap("btnStartGame"));
            Host.Run(1);

            Assert.Equal(new[] { "Level8" }, Engine.LoadedScenes);
            Assert.True(GameManager.GameRunning);
            Assert.True(GameManager.CanAutoStartGame);
            Assert.Equal(PlayerController.EPlayerState.Normal, GameManager.Instance.player.State);
            Assert.Equal("8", UIManager.Instance.mainUI.gameLevel.text);
            Play.NoErrors();
        }

        [Fact]
        public void Main_ui_pauses_unpauses_and_goes_back_to_the_title()
        {
            var player = Play.StartLevel();
            // The stick stays forward throughout. Paused, time scale 0 keeps the player at z 0 for
            // ten frames. After unpausing he moves. Home from the pause menu restores time scale 1
            // and reloads the title with Level1.
            Host.Stick(0, 1);

            Host.Tap("btnPause");
            Host.Run(10);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(0f, player.transform.position.z);

            Host.Tap("btnUnpause");
            Host.Run(10);
            Assert.True(player.transform.position.z > 1f);

            Host.Tap("btnPause");
            Host.Tap("btnHome");
            Host.Run(3);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(new[] { "MainTitle", "Level1" }, Engine.LoadedScenes);
            Play.NoErrors();
        }

        [Fact]
        public void Sdk_services_report_through_the_games_callbacks()
        {
            Play.Boot();

            Host.Tap("btnRealName");
            Host.Tap("btnDeviceInfo");
            // Both verification requests fail because there is no real-name service, so Answer
            // counts two failures, and the anti-addiction reminder is shown as a toast.
            var answer = new Answer();
            var sdk = Object.FindObjectOfType<InitMelravan>();
            sdk.RealNameVerified(answer);
            sdk.GetDeviceRealNameVerifiedInfo(answer);
            LightGameSdkHelper.LightGameSDK.TriggerAntiAddiction(new LGAntiAddictionGlobalResult
            {
                Errno = LGAntiAddictionGlobalResult.CODE_ANTI_PRE_REMINDER, ErrMsg = "reminder", CanPlayTime = 1,
            });

            var output = Play.Output;
            Assert.Contains("Toast: RealNameVerified OnFail:-1,errMsg:no real-name service here", output);
            Assert.Contains("get device Verified info OnFail:-1", output);
            Assert.Contains("Toast: TriggerAntiAddiction", output);
            Assert.Contains("前置提醒：游戏时常还剩1min", output);
            Assert.Equal(2, answer.Fails);
            Play.NoErrors();
        }

        /// <summary>
        /// Counts OnFail calls from both verification callbacks.
        /// </summary>
        private class Answer : ILGRealNameVerifiedCallback, ILGDeviceRealNameVerifiedInfoCallback
        {
            public int Fails;

            public void OnFail(LGSDKBaseResult result) => Fails++;
        }
    }
}
