using System.Linq;
using ByteDance.Union;
using Cinemachine;
using DG.Tweening;
using EvnoLor;
using EvnoLor.GameEnd;
using EvnoLor.UI;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Covers reaching the level exit, the GameEnd scene and its next button. Each test boots a
    /// fresh engine through Play.
    /// </summary>
    public class EndTests
    {
        private static readonly Vector3 ExitSpot = new Vector3(0, 0, 66);

        [Fact]
        public void Reaching_the_exit_saves_level_and_coins_lifts_the_camera_and_loads_the_game_end()
        {
            // Starts with 10 coins and 1 follower. The exit should save 15 coins and reset the
            // saved followers to 0.
            var player = Play.StartLevel(coins: 10, followers: 1);

            Play.Teleport(ExitSpot);

            Assert.Equal(1, PlayerPrefs.GetInt(Globals.PLAYERPREFS_LEVEL));
            Assert.Equal(15, PlayerPrefs.GetInt(Globals.PLAYERPREFS_COIN));
            Assert.Equal(0, PlayerPrefs.GetInt(Globals.PLAYERPREFS_FOLLOWER));
            Assert.Equal(1, PlayerPrefs.GetInt(Globals.PLAYERPREFS_REWARD_ID));
            Assert.False(player.GetComponent<PlayerInput>().enabled);
            // The camera rise is a tween that plays once. The virtual camera's Follow switches to
            // the player's CamLookAt child.
            Assert.Equal(1, player.cameraUpTween.playCount);
            Assert.Same(player.transform.Find("CamLookAt"), Object.FindObjectOfType<CinemachineVirtualCamera>().Follow);
            // The scene change is delayed. Level1 is still loaded 80 frames after arrival, and
            // GameEnd replaces it by frame 100.
            Host.Run(80);
            Assert.Equal(new[] { "Level1" }, Engine.LoadedScenes);
            Host.Run(20);
            Assert.Equal(new[] { "GameEnd" }, Engine.LoadedScenes);
            Play.NoErrors();
        }

        [Fact]
        public void Game_end_loots_each_gate_then_the_next_button_loads_the_next_level_every_other_ad()
        {
            Play.StartLevel(coins: 10, followers: 1);
            // Waiting 30 frames at the recruit spot gathers followers before the exit. With them,
            // the coin total saved at the exit reaches 21 instead of 15.
            Play.Teleport(new Vector3(0, 0, 12), 30);
            Play.Teleport(ExitSpot, 100);
            var gui = Object.FindObjectOfType<GameEndGUI>();
            Assert.Equal(21, PlayerPrefs.GetInt(Globals.PLAYERPREFS_COIN));
            // The four trunks are labelled 2, 4, 6 and 8 in the order FindObjectsOfType returns
            // them.
            Assert.Equal(new[] { "2", "4", "6", "8" }, Object.FindObjectsOfType<Trunk>().Select(t => t.textMesh.text));
            // The GUI still shows the 10 coins from the level start. Collecting counts it up to
            // the saved 21 within 240 frames.
            Assert.Equal("10", gui.txtCoin.text);
            Assert.Same(Object.FindObjectOfType<GameEndManager>().cameraFollow, Object.FindObjectOfType<CinemachineVirtualCamera>().Follow);

            Assert.True(Host.Tap("btnCollect"));
            Host.Run(240);
            Assert.Equal("21", gui.txtCoin.text);
            var elements = Object.FindObjectsOfType<ElementController>();
            Assert.Equal(5, elements.Length);
            // Of the five elements, only one shows its text, and that text is "3".
            Assert.Equal("3", elements.Single(e => e.textMesh.gameObject.activeSelf).textMesh.text);

            // The first tap only shows the no-ads image. The second tap, two frames later, loads
            // Level2 and restarts the game.
            Assert.True(Host.Tap("btnNext"));
            Host.Run(1);
            Assert.True(gui.imgNoAds.gameObject.activeSelf);
            Assert.True(Host.Tap("btnNext"));
            Host.Run(2);
            Assert.Equal(new[] { "Level2" }, Engine.LoadedScenes);
            Assert.True(GameManager.GameRunning);
            Play.NoErrors();
        }

        [Fact]
        public void A_watched_fullscreen_ad_goes_on_to_the_next_level()
        {
            Play.Boot();
            // Sets the level id directly instead of playing through a level. Id 2 leads to Level3.
            GameManager.CurrentLevelId = 2;
            SceneManager.LoadScene("GameEnd");
            Host.Run(2);
            // The result is queued before LoadNextLevel, so the fullscreen ad it shows reports
            // Watched.
            MelravanAdsManager.Instance.fullscreenAd.SetNextResult(LGAdResult.Watched);

            Object.FindObjectOfType<GameEndManager>().LoadNextLevel();
            Host.Run(1);

            Assert.Equal(new[] { "Level3" }, Engine.LoadedScenes);
        }

        [Fact]
        public void A_hint_follows_its_object_on_the_hint_canvas_hides_and_goes_when_disabled()
        {
            Play.StartLevel();
            var key = Play.Find<EnvMechanismKey>("Key");
            var canvas = UIManager.Instance.hintDisplayer.transform;
            var hint = canvas.GetComponentInChildren<SimpleHint>();

            var screen = Camera.main.WorldToScreenPoint(key.transform.position);
            Assert.Equal(screen.x - canvas.position.x, hint.transform.localPosition.x, 2);
            // The hint sits at its object's screen point relative to the canvas, raised by 80 on
            // y.
            Assert.Equal(screen.y - canvas.position.y + 80f, hint.transform.localPosition.y, 2);

            // Standing on the key hides the hint. Disabling HintDisplay destroys the hint one
            // frame later.
            Play.Teleport(key.transform.position, 2);
            Assert.False(hint.gameObject.activeSelf);
            key.GetComponent<HintDisplay>().enabled = false;
            Host.Run(1);
            // Unity's overloaded == is true for a destroyed object, which Assert.Null would not
            // see.
            Assert.True(hint == null);
        }

        [Fact]
        public void A_purchase_spawns_the_shop_effect_at_an_offset_with_a_rotation_after_a_delay()
        {
            Play.StartLevel(coins: 10);

            Play.Teleport(new Vector3(-12, 0, 22), 20);
            // After 20 frames at the shop there is still no effect. It appears within the next 20
            // frames.
            Assert.DoesNotContain(Engine.LiveObjects(), g => g.name == "VFxShop(Clone)");
            Host.Run(20);

            var vfx = Engine.LiveObjects().Single(g => g.name == "VFxShop(Clone)");
            // The shop sits at (-12, 0, 22). The effect spawns 2 above it and is turned to 90
            // degrees of yaw.
            Assert.Equal(new Vector3(-12, 2, 22), vfx.transform.position);
            Assert.Equal(90f, vfx.transform.eulerAngles.y, 1);
        }

        [Fact]
        public void A_purchase_plays_the_coin_effects_and_fades_the_coin_text()
        {
            Play.StartLevel(coins: 10);
            var effects = UIManager.Instance.uiEffects;
            var text = effects.coinTextChanging.GetComponent<TextMeshProUGUI>();
            var coin = effects.coinPosChanging[2];
            var shopMaster = Play.Find<IncreaseFollowersShop>("ShopIncrease").shopMaster;

            Play.Teleport(new Vector3(-12, 0, 22), 2);
            // The 10-coin price is shown as "-10" and starts its tween once.
            Assert.Equal("-10", text.text);
            Assert.Equal(1, text.GetComponent<DOTweenAnimation>().playCount);

            Host.Run(90);
            // By 90 frames the text has faded fully. The flying coin sits at the shop master's
            // screen point, relative to the effects canvas.
            Assert.Equal(0f, text.color.a, 2);
            var target = Camera.main.WorldToScreenPoint(shopMaster.position) - effects.transform.position;
            Assert.Equal(target.x, coin.transform.localPosition.x, 1);
            Assert.Equal(target.y, coin.transform.localPosition.y, 1);

            var hitArea = Play.Find<NoDrawingGraphic>("btnPause");
            // Rebuild fills the mesh before it is counted. The invisible hit area builds no
            // vertices, while the coin counter builds 4.
            hitArea.Rebuild();
            Assert.Equal(0, hitArea.vertexCount);
            Assert.Equal(4, UIManager.Instance.mainUI.coinCounter.vertexCount);
        }
    }
}
