/*
 * Plays through the example level with scripted stick input, teleports and frame counts, and
 * checks each game system: movement and falling, recruiting and following, the behaviour switcher,
 * enemy sight and sweeping, battles and their outcomes, the coin, speed, invisibility and ad
 * shops, and the key and door. Every test starts a fresh level through Play.StartLevel, so nothing
 * carries over between them. Positions and frame counts are tied to the layout of the example's
 * level scenes. Results are read from component state, animator parameters, UI text and the
 * console log that Play captures.
 */
using System;
using System.Linq;
using ByteDance.Union;
using EvnoLor;
using EvnoLor.Behaviors;
using EvnoLor.Player.Abilities;
using EvnoLor.UI;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayTests
    {
        /// <summary>
        /// Several tests share these spots so that recruiting and battle scenarios start from the
        /// same positions.
        /// </summary>
        private static readonly Vector3 RecruitSpot = new Vector3(0, 0, 12);   // in range of Follower1..3
        private static readonly Vector3 GuardSight = new Vector3(0, 0, 35.5f); // seen by EnemyGroupA, out of Follower4's range

        #region Move and recruit
        [Fact]
        public void Joystick_moves_the_player_along_the_camera_on_the_ground()
        {
            var player = Play.StartLevel();

            // Sixty frames of full forward stick must carry the player between 9 and 10.1 units
            // along z while staying grounded at y 0.
            Host.Stick(0, 1);
            Host.Run(60);
            Assert.InRange(player.transform.position.z, 9f, 10.1f);
            Assert.Equal(0f, player.transform.position.y);
            Assert.True(player.states.onGround);
            Assert.Equal(1f, player.anim.GetFloat("move"));

            // Stick right turns the player to a yaw of 90 within two frames. With no coins and
            // level index 0, the UI shows coins "0" and level "1".
            Host.Stick(1, 0);
            Host.Run(2);
            Assert.Equal(90f, player.transform.eulerAngles.y, 1);
            Assert.Equal("0", UIManager.Instance.mainUI.coinCounter.text);
            Assert.Equal("1", UIManager.Instance.mainUI.gameLevel.text);
            Play.NoErrors();
        }

        [Fact]
        public void The_player_falls_without_ground()
        {
            var player = Play.StartLevel();

            // Thirty frames at x 25 with no ground beneath must leave the player airborne and
            // below y -0.5.
            Play.Teleport(new Vector3(25, 0, 0), 30);

            Assert.False(player.states.onGround);
            Assert.True(player.transform.position.y < -0.5f);
        }

        [Fact]
        public void A_follower_in_range_is_recruited_and_follows()
        {
            var player = Play.StartLevel();
            var follower = Play.Find<FollowerController>("Follower2");
            // Before any recruit, the flag reads "1". Once Follower2 is recruited, the flag must
            // match player.Level and the follower's collider must be off.
            Assert.Equal("1", Play.PlayerFlag());

            Play.Teleport(RecruitSpot, 30);
            Assert.Contains(follower, player.Followers);
            Assert.IsType<FollowerFollow>(follower.behaviorSystem.Active);
            Assert.False(follower.GetComponent<Collider>().enabled);
            Assert.Equal(player.Level.ToString(), Play.PlayerFlag());

            // Moving the player to z 20 and waiting sixty frames checks that the follower catches
            // up to within 2 units.
            Play.Teleport(new Vector3(0, 0, 20), 60);
            Assert.True(Vector3.Distance(follower.transform.position, player.transform.position) < 2f);
            Play.NoErrors();
        }
        #endregion

        #region Behaviours
        [Fact]
        public void Behavior_system_switches_stops_and_rejects_unknown_ids()
        {
            Play.StartLevel();
            var follower = Play.Find<FollowerController>("Follower2");
            var behaviors = follower.behaviorSystem;
            Assert.IsType<FollowerPatrol>(behaviors.Active);

            // Switching keeps the previous behaviour in Last and sets the attack animator bool.
            // Stopping clears Active and clears the bool again.
            behaviors.SwitchBehavior("Fight");
            Assert.IsType<FollowerFight>(behaviors.Active);
            Assert.IsType<FollowerPatrol>(behaviors.Last);
            Assert.True(follower.anim.GetBool("attack"));

            behaviors.StopActiveBehavior();
            Assert.Null(behaviors.Active);
            Assert.False(follower.anim.GetBool("attack"));

            // An id with no matching behaviour throws NullReferenceException.
            Assert.Throws<NullReferenceException>(() => behaviors.SwitchBehavior("Dance"));
            // The filtered list holds both follower and enemy behaviour types but leaves out the
            // IEnemyBehavior interface.
            var types = behaviors.GetFilteredTypeList().ToList();
            Assert.Contains(typeof(FollowerPatrol), types);
            Assert.Contains(typeof(EnemyGuard), types);
            Assert.DoesNotContain(typeof(IEnemyBehavior), types);
        }

        [Fact]
        public void Followers_patrol_their_waypoints_with_idle_times()
        {
            Play.StartLevel();
            var follower = Play.Find<FollowerController>("Follower1");

            // Follower1 walks between waypoints at x 2 and x -2 with idle pauses. Counting from
            // the level start, it is at x 2 after 50 frames, near the middle after 110 and at x -2
            // after 230.
            Host.Run(50);
            Assert.Equal(2f, follower.transform.position.x, 2);
            Host.Run(60);
            Assert.InRange(follower.transform.position.x, -1.5f, 1.5f);
            Host.Run(120);
            Assert.Equal(-2f, follower.transform.position.x, 2);
            Play.NoErrors();
        }
        #endregion

        #region Enemy sight and battle
        [Fact]
        public void Enemy_groups_sort_by_priority_patrol_sweep_and_cut_their_view_at_obstacles()
        {
            Play.StartLevel();
            // Thirty frames let the groups sort their members and build their view meshes before
            // anything is read.
            Host.Run(30);
            var guard = Play.Find<EnemyGroup>("EnemyGroupA");
            var patrol = Play.Find<EnemyGroup>("EnemyGroupB");

            // Enemy2 is listed before Enemy1, so members are ordered by priority, not by name.
            Assert.Equal(new[] { "Enemy2", "Enemy1" }, guard.Enemies.Select(e => e.name));
            var open = guard.transform.Find("FOV").GetComponent<MeshFilter>().mesh.vertices;
            var walled = patrol.transform.Find("FOV").GetComponent<MeshFilter>().mesh.vertices;
            // The open group's view mesh has 17 vertices: a centre followed by 16 edge points,
            // each 8 units out. The walled group's mesh has edge points nearer than 7, where the
            // wall cuts the view short.
            Assert.Equal(17, open.Length);
            Assert.All(open.Skip(1), v => Assert.Equal(8f, v.magnitude, 3));
            Assert.Contains(walled, v => v.magnitude > 0f && v.magnitude < 7f);

            // The guard sweeps its yaw, reaching 210 after 60 more frames and back to 180 after 90
            // more. The patrol group walks along x facing 90, reaches x 18, then turns to 270 and
            // heads back.
            Host.Run(60);
            Assert.Equal(210f, guard.transform.eulerAngles.y, 1);
            Assert.InRange(patrol.transform.position.x, 13f, 14f);
            Assert.Equal(90f, patrol.transform.eulerAngles.y, 0);
            Host.Run(90);
            Assert.Equal(180f, guard.transform.eulerAngles.y, 1);
            Assert.Equal(18f, patrol.transform.position.x, 2);
            Host.Run(90);
            Assert.InRange(patrol.transform.position.x, 16f, 17.5f);
            Assert.Equal(270f, patrol.transform.eulerAngles.y, 0);
        }

        [Fact]
        public void Enemies_see_the_player_in_range_and_angle_in_the_open_and_out_of_battle()
        {
            var player = Play.StartLevel();
            var guard = Play.Find<EnemyGroup>("EnemyGroupA");
            var patrol = Play.Find<EnemyGroup>("EnemyGroupB");
            Assert.IsType<EnemyGuard>(guard.behaviorSystem.Active);

            // At z 44 the player is not seen by the guard, and at (6,0,62) the wall hides him from
            // the patrol group, so both groups keep their idle behaviours.
            Play.Teleport(new Vector3(0, 0, 44), 2);
            Assert.IsType<EnemyGuard>(guard.behaviorSystem.Active);

            Play.Teleport(new Vector3(6, 0, 62), 2);
            Assert.IsType<EnemyPatrol>(patrol.behaviorSystem.Active);

            // GuardSight starts a fight with the guard group and puts the player into the Fight
            // state.
            Play.Teleport(GuardSight, 2);
            Assert.IsType<EnemyFight>(guard.behaviorSystem.Active);
            Assert.Equal(PlayerController.EPlayerState.Fight, player.State);

            // With the wall gone, the same spot still does not start a fight with the patrol
            // group, because the player is already in battle.
            Play.Find<BoxCollider>("Wall").gameObject.SetActive(false);
            Play.Teleport(new Vector3(6, 0, 62), 2);
            Assert.IsType<EnemyPatrol>(patrol.behaviorSystem.Active);
            Play.NoErrors();
        }

        [Fact]
        public void An_obstacle_behind_the_player_does_not_hide_him()
        {
            Play.StartLevel();
            var patrol = Play.Find<EnemyGroup>("EnemyGroupB");

            // At this spot the wall lies behind the player as seen from the patrol group, so it
            // must not block the group's sight of him.
            Play.Teleport(new Vector3(9.5f, 0, 60), 2);

            Assert.IsType<EnemyFight>(patrol.behaviorSystem.Active);
        }

        [Fact]
        public void A_stronger_player_wins_the_battle()
        {
            var player = Play.StartLevel();
            // Recruiting at RecruitSpot gives three followers, enough to beat the guard group.
            Play.Teleport(RecruitSpot, 30);
            Assert.Equal(3, player.FollowerCount);
            var guard = Play.Find<EnemyGroup>("EnemyGroupA");
            var enemies = guard.Enemies.ToList();

            // Two hundred frames let the battle finish. The win costs two of the three followers,
            // and both enemies are destroyed: Unity's == null reports true for destroyed objects,
            // yet State still reads Dead.
            Play.Teleport(GuardSight, 200);

            Assert.Contains("BattleSystem: Player victory.", Play.Output);
            Assert.Equal(1, player.FollowerCount);
            Assert.Equal(0, guard.EnemyCount);
            Assert.All(enemies, e => Assert.True(e == null));
            Assert.All(enemies, e => Assert.Equal(EnemyController.EEnemyState.Dead, e.State));
            // After the win, the player is back to Normal, the last follower follows again, input
            // is re-enabled and the flag shows "2".
            Assert.Equal(PlayerController.EPlayerState.Normal, player.State);
            Assert.False(player.states.onFight);
            Assert.IsType<FollowerFollow>(player.Followers[0].behaviorSystem.Active);
            Assert.True(player.GetComponent<PlayerInput>().enabled);
            Assert.Equal("2", Play.PlayerFlag());
            Play.NoErrors();
        }

        [Fact]
        public void A_weaker_player_loses_the_battle_and_sees_the_fail_menu()
        {
            var player = Play.StartLevel();
            var guard = Play.Find<EnemyGroup>("EnemyGroupA");

            // With no followers the player loses. He plays the dead animation, one enemy is left
            // in the group playing victory, and the fail menu is shown with a tappable retry
            // button.
            Play.Teleport(GuardSight, 200);

            Assert.Contains("BattleSystem: Player defeat.", Play.Output);
            Assert.Equal(PlayerController.EPlayerState.Dead, player.State);
            Assert.True(player.anim.GetBool("dead"));
            Assert.Equal(1, guard.EnemyCount);
            Assert.IsType<EnemyVictory>(guard.behaviorSystem.Active);
            Assert.True(guard.Enemies[0].anim.GetBool("victory"));
            Assert.True(UIManager.Instance.mainUI.transform.Find("FailMenu").gameObject.activeSelf);
            Assert.True(Host.Tap("btnRetry"));
            Play.NoErrors();
        }


        [Fact]
        public void A_battle_at_equal_levels_is_a_defeat_and_the_followers_die_too()
        {
            var player = Play.StartLevel();
            // At (4,0,19) a single follower is recruited, which raises the level to 2. A battle at
            // equal levels counts as a defeat, and the follower is destroyed as well.
            Play.Teleport(new Vector3(4, 0, 19), 30);
            Assert.Equal(2, player.Level);
            var follower = player.Followers[0];

            Play.Teleport(GuardSight, 200);

            Assert.Contains("BattleSystem: Player defeat.", Play.Output);
            Assert.Equal(0, player.FollowerCount);
            Assert.True(follower == null);
            Assert.Equal(PlayerController.EPlayerState.Dead, player.State);
        }
        #endregion

        #region Shops
        [Fact]
        public void A_coin_shop_refuses_too_few_coins_and_a_negative_price()
        {
            var player = Play.StartLevel(coins: 5);

            // ShopIncrease costs 10 coins, so with 5 coins it refuses and leaves both coins and
            // followers unchanged.
            Play.Teleport(new Vector3(-12, 0, 22), 2);
            Assert.Contains("ShopIncrease: refused", Play.Output);
            Assert.Equal(5, GameManager.Instance.PlayerCoins);
            Assert.Equal(0, player.FollowerCount);

            // A negative price is refused as well, so the speed multiplier stays at 1.
            Play.Find<SpeedUpShop>("ShopSpeed").coinsRequired = -1;
            Play.Teleport(new Vector3(6, 0, 22), 2);
            Assert.Contains("ShopSpeed: refused", Play.Output);
            Assert.Equal(1f, player.speedMultiplyer);
        }

        [Fact]
        public void Coin_shops_take_the_coins_and_grant_followers_with_behaviours_of_their_own()
        {
            var player = Play.StartLevel(coins: 45);

            // With 45 coins, ShopIncrease takes 10, leaving 35 in the game, in PlayerPrefs "coin"
            // and on the counter. It grants two followers, each with its own FollowerFollow
            // instance, and turns off its collider.
            Play.Teleport(new Vector3(-12, 0, 22), 2);
            Assert.Equal(35, GameManager.Instance.PlayerCoins);
            Assert.Equal(35, PlayerPrefs.GetInt("coin"));
            Assert.Equal("35", UIManager.Instance.mainUI.coinCounter.text);
            Assert.Equal(2, player.FollowerCount);
            Assert.All(player.Followers, f => Assert.IsType<FollowerFollow>(f.behaviorSystem.Active));
            Assert.NotSame(player.Followers[0].behaviorSystem.Active, player.Followers[1].behaviorSystem.Active);
            Assert.False(Play.Find<IncreaseFollowersShop>("ShopIncrease").GetComponent<Collider>().enabled);

            // The shop at (-6,0,22) then takes 20 coins (35 to 15) and adds three more followers,
            // for five in all.
            Play.Teleport(new Vector3(-6, 0, 22), 2);
            Assert.Equal(15, GameManager.Instance.PlayerCoins);
            Assert.Equal(5, player.FollowerCount);
            Play.NoErrors();
        }

        [Fact]
        public void Speed_up_is_timed_and_speeds_the_player_and_the_followers()
        {
            var player = Play.StartLevel();
            // Twenty-four frames of forward stick from z 0 measure a baseline distance at normal
            // speed, and the recruit that follows supplies a follower.
            Host.Stick(0, 1);
            Host.Run(24);
            Host.Stick(0, 0);
            float walked = player.transform.position.z;
            Play.Teleport(RecruitSpot, 30);
            var follower = player.Followers[0];

            // The speed shop sets the player multiplier to 2 and the follower agent speed from 12
            // to 24. The same 24 frames walked from z 22 must cover twice the baseline distance.
            Play.Teleport(new Vector3(6, 0, 22), 2);
            Assert.Equal(2f, player.speedMultiplyer);
            Assert.Equal(24f, follower.Agent.speed);
            Host.Stick(0, 1);
            Host.Run(24);
            Host.Stick(0, 0);
            Assert.Equal(2f, (player.transform.position.z - 22f) / walked, 2);

            // By 304 frames after the shop, the effect has ended and both speeds are back to
            // normal.
            Host.Run(278);
            Assert.Equal(1f, player.speedMultiplyer);
            Assert.Equal(12f, follower.Agent.speed);
        }

        [Fact]
        public void Invisibility_swaps_the_material_for_a_while_and_hides_the_player()
        {
            var player = Play.StartLevel(coins: 5);
            var body = player.anim.GetComponentInChildren<SkinnedMeshRenderer>();

            // The shop at (12,0,22) swaps the body material to Invisible. While that lasts, the
            // guard group stays on guard even at GuardSight.
            Play.Teleport(new Vector3(12, 0, 22), 2);
            Assert.Equal("Invisible", body.material.name);
            Play.Teleport(GuardSight, 60);
            Assert.IsType<EnemyGuard>(Play.Find<EnemyGroup>("EnemyGroupA").behaviorSystem.Active);

            // After 250 more frames the Skin material is back and the player counts as visible
            // again.
            Host.Run(250);
            Assert.Equal("Skin", body.material.name);
            Assert.True(player.states.isVisible);
        }

        [Fact]
        public void A_new_ability_replaces_the_one_of_the_same_id()
        {
            var player = Play.StartLevel();
            var abilities = player.GetComponent<AbilitySystem>();

            // The second ability has the same id and replaces the first. The multiplier of 2 is
            // still on after 120 frames and has ended by 190.
            abilities.AddAbility(new SpeedUpAbility(1f, null));
            abilities.AddAbility(new SpeedUpAbility(3f, null));
            Host.Run(120);
            Assert.Equal(2f, player.speedMultiplyer);
            Host.Run(70);
            Assert.Equal(1f, player.speedMultiplyer);
        }

        [Fact]
        public void The_ads_shop_fails_without_an_ad_network_and_shows_a_quit_ad_again()
        {
            var player = Play.StartLevel();

            // With no result set, the first visit is refused. After stepping away to the origin, a
            // Quit result is refused as well, giving two refusals in the log, with time scale and
            // input restored and no followers granted.
            Play.Teleport(new Vector3(18, 0, 22), 2);
            Play.Teleport(Vector3.zero, 2);
            MelravanAdsManager.Instance.rewardedAd.SetNextResult(LGAdResult.Quit);
            Play.Teleport(new Vector3(18, 0, 22), 2);

            Assert.Equal(2, Play.Output.Split("ShopAds: refused").Length - 1);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(player.GetComponent<PlayerInput>().enabled);
            Assert.Equal(0, player.FollowerCount);
        }

        [Fact]
        public void A_watched_ad_grants_the_ability_and_spares_the_next_fullscreen_ad()
        {
            var player = Play.StartLevel();
            // A Watched result grants three followers and clears the need for the next fullscreen
            // ad.
            MelravanAdsManager.Instance.rewardedAd.SetNextResult(LGAdResult.Watched);

            Play.Teleport(new Vector3(18, 0, 22), 2);

            Assert.Contains("ShopAds: granted", Play.Output);
            Assert.Equal(3, player.FollowerCount);
            Assert.False(MelravanAdsManager.Instance.NeedWatchFullscreenAd());
            Assert.Equal(1f, Time.timeScale);
        }
        #endregion

        #region Key mechanism
        [Fact]
        public void The_door_sensor_refuses_without_the_key()
        {
            Play.StartLevel();

            // Without the key, the sensor at z 52 logs "key failed", and the door's timeline graph
            // is not valid because it was never played.
            Play.Teleport(new Vector3(0, 0, 52), 2);

            Assert.Contains("key failed", Play.Output);
            Assert.False(Play.Find<EnvMechanismTarget>("Door").playableDirector.playableGraph.IsValid());
        }

        [Fact]
        public void The_key_is_carried_thrown_and_opens_the_door()
        {
            var player = Play.StartLevel();
            var key = Play.Find<EnvMechanismKey>("Key");
            var door = Play.Find<EnvMechanismTarget>("Door");

            // At z 47 the player picks up the key, which is then carried 2.5 units above him.
            Play.Teleport(new Vector3(0, 0, 47), 2);
            Assert.Same(key, player.pickupSystem.key);
            Assert.Equal(new Vector3(0, 2.5f, 47), key.transform.position);

            // Reaching the sensor at z 51.8 takes input away while the key is thrown. After 125
            // frames the key is destroyed and the door timeline is playing, and input returns
            // after 100 more.
            Play.Teleport(new Vector3(0, 0, 51.8f), 2);
            Assert.False(player.GetComponent<PlayerInput>().enabled);
            Host.Run(125);
            Assert.True(key == null);
            Assert.True(door.playableDirector.playableGraph.IsPlaying());
            Host.Run(100);
            Assert.True(player.GetComponent<PlayerInput>().enabled);
            Play.NoErrors();
        }

        [Fact]
        public void Picking_a_new_key_drops_the_old_one()
        {
            var player = Play.StartLevel();
            var key = Play.Find<EnvMechanismKey>("Key");
            Play.Teleport(new Vector3(0, 0, 47), 2);
            // A copy of the carried key is placed elsewhere and passed straight to Pickup. The old
            // key is dropped at the player's position with its collider enabled again.
            var other = UnityEngine.Object.Instantiate(key, new Vector3(5, 0, 5), Quaternion.identity);

            player.Pickup(other);

            Assert.Same(other, player.pickupSystem.key);
            Assert.True(key.GetComponent<Collider>().enabled);
            Assert.Equal(player.transform.position, key.transform.position);
        }
        #endregion
    }
}
