// The game's scenes as Unity would build them: the game's own components wired as the scenes wire them (inspector
// fields, BetterEvent and Button listeners, private serialized values through JsonUtility), the data from src/Data.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Cinemachine;
using data;
using DG.Tweening;
using EvnoLor;
using EvnoLor.Battle;
using EvnoLor.Behaviors;
using EvnoLor.GameEnd;
using EvnoLor.Player.Abilities;
using EvnoLor.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds every scene in code. Each Build method creates GameObjects, adds the game's
    /// components and fills the fields and listeners they read. Register has to run before Start,
    /// because Start loads "Boot" by the name Register gave it.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// These are layer indices. The masks given to components are 1 &lt;&lt; layer: PlayerLayer
        /// 8 gives mask 256, ObstacleLayer 9 gives 512 and FollowerLayer 10 gives 1024. Each object
        /// placed through Go's layer argument must sit on the layer its mask names.
        /// </summary>
        public const int PlayerLayer = 8, ObstacleLayer = 9, FollowerLayer = 10, EnemyLayer = 11;
        /// <summary>
        /// Every root created by Canvas gets this as its local position.
        /// </summary>
        private static readonly Vector3 ScreenCenter = new Vector3(540, 960, 0);

        /// <summary>Boot, MainTitle, the levels named in Data/levels.json, GameEnd, in build order.</summary>
        public static void Register()
        {
            Engine.RegisterScene("Boot", BuildBoot);
            Engine.RegisterScene("MainTitle", BuildMainTitle);
            // Reads levels.json from the Data folder. Each entry of its "levels" array registers
            // its sceneName with the same BuildLevel, so every level gets the same layout. If
            // "levels" or a "sceneName" is missing, GetProperty throws. The JsonDocument is
            // disposed after the loop.
            using (var doc = JsonDocument.Parse(File.ReadAllText(DataPath("levels.json"))))
                foreach (var level in doc.RootElement.GetProperty("levels").EnumerateArray())
                    Engine.RegisterScene(level.GetProperty("sceneName").GetString(), BuildLevel);
            Engine.RegisterScene("GameEnd", BuildGameEnd);
        }

        /// <summary>
        /// Hands the assembly that defines GameManager to Engine.RunInitializeOnLoadMethods before
        /// Boot is loaded, so whatever that call runs happens before any scene is built.
        /// </summary>
        public static void Start()
        {
            Engine.RunInitializeOnLoadMethods(typeof(GameManager).Assembly);
            SceneManager.LoadScene("Boot");
        }

        #region Helpers
        /// <summary>
        /// Builds the path from AppContext.BaseDirectory, so data files are found beside the
        /// program whatever the working directory is.
        /// </summary>
        private static string DataPath(string file) => Path.Combine(AppContext.BaseDirectory, "Data", file);

        /// <summary>
        /// Fields named in the JSON overwrite the fresh instance, and absent fields keep their
        /// defaults. Each call reads the file again and returns a new instance. MainTitle,
        /// GameManager and GameEndManager therefore each hold their own LevelReferences.
        /// </summary>
        private static T Asset<T>(string file) where T : ScriptableObject, new()
        {
            var asset = ScriptableObject.CreateInstance<T>();
            JsonUtility.FromJsonOverwrite(File.ReadAllText(DataPath(file)), asset);
            return asset;
        }

        /// <summary>
        /// Sets private serialized fields that have no public setter. For example, the json
        /// {"_level":2} sets only _level and leaves every other field as it was.
        /// </summary>
        private static void Serialized(object target, string json) => JsonUtility.FromJsonOverwrite(json, target);

        /// <summary>
        /// The parent is set with worldPositionStays false, and the position is then set as local.
        /// It is relative to the parent, or to the world when there is none.
        /// </summary>
        private static GameObject Go(string name, Transform parent = null, Vector3 position = default, int layer = 0)
        {
            var go = new GameObject(name) { layer = layer };
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            return go;
        }

        /// <summary>
        /// The Vector2 position converts implicitly to a Vector3 with z 0 before Go places it.
        /// </summary>
        private static GameObject Ui(string name, Transform parent, Vector2 position = default)
        {
            var go = Go(name, parent, position);
            go.AddComponent<RectTransform>();
            return go;
        }

        private static Canvas Canvas(string name) => Ui(name, null, ScreenCenter).AddComponent<Canvas>();

        private static TextMeshProUGUI Label(string name, Transform parent, string text = null)
        {
            var label = Ui(name, parent).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// The click listener is attached before SetActive. A button created with active: false
        /// already has its handler when something activates it later.
        /// </summary>
        private static Button Button(string name, Transform parent, UnityAction onClick, bool active = true)
        {
            var go = Ui(name, parent);
            go.AddComponent<NoDrawingGraphic>();
            var button = go.AddComponent<Button>();
            button.onClick.AddListener(onClick);
            go.SetActive(active);
            return button;
        }

        /// <summary>
        /// The center is raised by half the height so the box rests on the object's origin. Size
        /// (4,3,2) gives center (0,1.5,0), putting its bottom at y 0. The trigger collider is set
        /// up before T is added.
        /// </summary>
        private static T Trigger<T>(string name, Vector3 position, Vector3 size) where T : Component, new()
        {
            var go = Go(name, null, position);
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            box.center = new Vector3(0, size.y / 2, 0);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Creates a Model child holding the Animator and a Body grandchild with a
        /// SkinnedMeshRenderer. Callers take anim from the result and set activeModel to
        /// anim.gameObject.
        /// </summary>
        private static Animator Model(Transform parent)
        {
            var model = Go("Model", parent);
            Go("Body", model.transform).AddComponent<SkinnedMeshRenderer>().material = new Material("Skin");
            return model.AddComponent<Animator>();
        }

        /// <summary>
        /// Changes the clip in place and returns it, so a call can cast its asset in the same
        /// expression. Times are in seconds.
        /// </summary>
        private static TimelineClip Clip(TimelineClip clip, double start, double duration)
        {
            clip.start = start;
            clip.duration = duration;
            return clip;
        }
        #endregion

        private static void BuildBoot()
        {
            var boot = Go("Boot");
            boot.AddComponent<InitMelravan>();
            boot.AddComponent<MelravanAdsManager>();
            boot.AddComponent<Startup>();
        }

        /// <summary>
        /// The title scene's camera is handed to MainTitle, which also gets its own LevelReferences
        /// read from levels.json.
        /// </summary>
        private static void BuildMainTitle()
        {
            var camera = Go("TitleCamera", null, new Vector3(0, 5, -10)).AddComponent<Camera>();
            var canvas = Canvas("TitleCanvas");
            var titleGo = Ui("MainTitle", canvas.transform);
            var title = titleGo.AddComponent<MainTitle>();
            title.mCamera = camera;
            title.levels = Asset<LevelReferences>("levels.json");

            // The progress bar sits 600 above the title. Its milestone is 400 by 20, and the
            // character and both level labels are its children.
            var progressGo = Ui("LevelProgress", titleGo.transform, new Vector2(0, 600));
            var progress = progressGo.AddComponent<LevelProgress>();
            progress.milestone = (RectTransform)Ui("Milestone", progressGo.transform).transform;
            progress.milestone.sizeDelta = new Vector2(400, 20);
            progress.character = (RectTransform)Ui("Character", progressGo.transform).transform;
            progress.startLevel = Label("txtStartLevel", progressGo.transform);
            progress.endLevel = Label("txtEndLevel", progressGo.transform);
            title.levelProgress = progress;

            // Created inactive, with TabToStart already attached.
            Button("btnStartGame", titleGo.transform, title.TabToStart, active: false);
            // Both real-name buttons look up the InitMelravan built in Boot when clicked, rather
            // than holding a reference, and pass null to its methods.
            Button("btnRealName", titleGo.transform, () => UnityEngine.Object.FindObjectOfType<InitMelravan>().RealNameVerified(null));
            Button("btnDeviceInfo", titleGo.transform, () => UnityEngine.Object.FindObjectOfType<InitMelravan>().GetDeviceRealNameVerifiedInfo(null));
        }

        private static void BuildLevel()
        {
            // The camera is pitched 50 degrees down. The CinemachineBrain drives it from
            // VirtualCamera, whose Follow is set to the player further down this method.
            var cameraGo = Go("Main Camera", null, new Vector3(0, 14, -10));
            cameraGo.tag = "MainCamera";
            cameraGo.transform.rotation = Quaternion.Euler(50, 0, 0);
            cameraGo.AddComponent<Camera>();
            cameraGo.AddComponent<CinemachineBrain>();
            var virtualCamera = Go("VirtualCamera").AddComponent<CinemachineVirtualCamera>();

            // The ground's center is at y -0.5, so its top face is at y 0. The wall is on
            // ObstacleLayer, which enemy FOVs take as their obstacle mask. Its center at y 1 lifts
            // its 2-unit height onto the ground.
            var ground = Go("Ground").AddComponent<BoxCollider>();
            ground.size = new Vector3(40, 1, 200);
            ground.center = new Vector3(0, -0.5f, 0);
            var wall = Go("Wall", null, new Vector3(8, 0, 60), ObstacleLayer).AddComponent<BoxCollider>();
            wall.size = new Vector3(1, 2, 6);
            wall.center = new Vector3(0, 1, 0);

            // UI
            var ui = Canvas("UI");
            // UIManager lives on its own object outside the canvas and is given MainUI plus two
            // more canvases.
            var uiManager = Go("UIManager").AddComponent<UIManager>();
            var mainUiGo = Ui("MainUI", ui.transform);
            var mainUi = mainUiGo.AddComponent<MainUI>();
            mainUi.coinCounter = Label("txtCoin", mainUiGo.transform);
            mainUi.gameLevel = Label("txtLevel", mainUiGo.transform);
            Button("btnPause", mainUiGo.transform, mainUi.PauseGame);
            Button("btnUnpause", mainUiGo.transform, mainUi.UnPauseGame);
            Button("btnHome", mainUiGo.transform, mainUi.BackToMainTitle);
            // The fail menu starts hidden. Its retry button calls BackToMainTitle, the same
            // handler as btnHome.
            var failMenu = Ui("FailMenu", mainUiGo.transform);
            Label("txtFail", failMenu.transform, "You lost");
            Button("btnRetry", failMenu.transform, mainUi.BackToMainTitle);
            failMenu.SetActive(false);
            uiManager.mainUI = mainUi;
            uiManager.levelDisplayer = Canvas("LevelCanvas");
            uiManager.hintDisplayer = Canvas("HintCanvas");

            var effects = Canvas("EffectCanvas").gameObject.AddComponent<UIEffectManager>();
            var coinText = Label("txtCoinChange", effects.transform);
            coinText.gameObject.AddComponent<DOTweenAnimation>();
            effects.coinTextChanging = coinText.gameObject.AddComponent<FadeTMProUGUIText>();
            effects.coinTextChanging.endColor = new Color(1, 1, 1, 0);
            // Creates three coin movers, Coin1 to Coin3.
            effects.coinPosChanging = Enumerable.Range(1, 3).Select(i => Ui($"Coin{i}", effects.transform).AddComponent<UISimpleMoving>()).ToArray();
            // Delays are 0.1 × index: 0, 0.1 and 0.2 seconds.
            for (int i = 0; i < effects.coinPosChanging.Length; i++) effects.coinPosChanging[i].delayTime = 0.1f * i;
            // Only the first mover's onMove starts the text fade, so the fade starts once, not
            // once for each coin.
            effects.coinPosChanging[0].onMove.AddListener(effects.coinTextChanging.Fade);
            uiManager.uiEffects = effects;

            var joystick = Ui("Joystick", ui.transform, new Vector2(0, -700));
            joystick.AddComponent<Joystick>();
            // The private m_ControlPath is set to "<Gamepad>/leftStick", the same binding as
            // PlayerControls' Move action. That is how stick input reaches Move.
            Serialized(joystick.AddComponent<OnScreenJoystick>(), "{\"m_ControlPath\":\"<Gamepad>/leftStick\"}");

            // Prefabs
            var flagGo = Ui("LevelFlag", null);
            var flag = flagGo.AddComponent<CharacterLevelFlag>();
            var flagText = Ui("txtLevel", flagGo.transform);
            flag.txtLevel = flagText.AddComponent<Text>();
            flag.txtTween = flagText.AddComponent<DOTweenAnimation>();
            Engine.MakePrefab(flagGo);
            var hintGo = Ui("Hint", null);
            var hint = hintGo.AddComponent<SimpleHint>();
            Label("txtHint", hintGo.transform, "Pick up the key");
            Engine.MakePrefab(hintGo);
            var battleVfx = Engine.MakePrefab(Go("VFxBattle"));
            var shopVfx = Engine.MakePrefab(Go("VFxShop"));
            // The follower prefab comes from the same Follower helper as the scene followers, so
            // it carries their layer, collider, agent and behaviours, with an empty waypoint list.
            var follower = Follower("Follower", Vector3.zero);
            Engine.MakePrefab(follower.gameObject);

            // Player
            var playerGo = Go("Player", null, Vector3.zero, PlayerLayer);
            playerGo.tag = "Player";
            playerGo.AddComponent<CharacterController>().center = new Vector3(0, 1, 0);
            var player = playerGo.AddComponent<PlayerController>();
            playerGo.AddComponent<PlayerInput>();
            var pickup = playerGo.AddComponent<PickupSystem>();
            var abilities = playerGo.AddComponent<AbilitySystem>();
            abilities.playableDirector = playerGo.AddComponent<PlayableDirector>();
            // The mask 1 << 10 is 1024, matching the layer every Follower is placed on.
            playerGo.AddComponent<SearchFollower>().followerLayer = 1 << FollowerLayer;
            // One Animator is shared by the controller and the pickup system.
            player.anim = pickup.anim = Model(playerGo.transform);
            player.activeModel = player.anim.gameObject;
            player.pickupSystem = pickup;
            var pivot = Go("KeyPivot", playerGo.transform, new Vector3(0, 2.5f, 0));
            // Sets the private pivot by instance ID. For ID 123 the string is
            // {"pivot":{"instanceID":123}}, where the doubled braces are literal braces in the
            // interpolated string.
            Serialized(pickup, $"{{\"pivot\":{{\"instanceID\":{pivot.transform.GetInstanceID()}}}}}");
            player.cameraUpTween = Go("CamLookAt", playerGo.transform, new Vector3(0, 3, 0)).AddComponent<DOTweenAnimation>();
            player.levelDisplay = LevelDisplay(playerGo, flag);
            virtualCamera.Follow = playerGo.transform;

            // Idle followers
            Follower("Follower1", new Vector3(2, 0, 8),
                new Waypoint { position = new Vector3(2, 0, 8), idleTime = 1 }, new Waypoint { position = new Vector3(-2, 0, 8), idleTime = 1 });
            Follower("Follower2", new Vector3(-2, 0, 12));
            Follower("Follower3", new Vector3(2, 0, 16));
            Follower("Follower4", new Vector3(-1, 0, 30));

            // Shops
            var increase = Shop<IncreaseFollowersShop>("ShopIncrease", -12, 10);
            increase.numOfSpawned = 2;
            increase.prefab = follower;
            var spawner = increase.gameObject.AddComponent<SpawnPrefab>();
            increase.onSuccess.AddListener(() => spawner.Spawn(shopVfx, new Vector3(0, 2, 0), new Vector3(0, 90, 0), 0.5f));
            // DoubleFollowers costs 20, SpeedUp costs 0 and Invisible costs 5. The ads shop costs
            // 0 and spawns 3.
            Shop<DoubleFollowersShop>("ShopDouble", -6, 20).prefab = follower;
            Shop<SpeedUpShop>("ShopSpeed", 6, 0);
            Shop<InvisibleShop>("ShopInvisible", 12, 5).material = new Material("Invisible");
            var ads = Shop<IncreaseFollowersShop>("ShopAds", 18, 0);
            ads.adsShop = true;
            ads.numOfSpawned = 3;
            ads.prefab = follower;

            // Enemies: a guard on the way, a patrol behind a wall to the right
            var guardGroup = Enemies("EnemyGroupA", new Vector3(0, 0, 40), 180, 2, flag, out var guardFov);
            var guard = new EnemyGuard { FOV = guardFov };
            guard.onTargetInSight.AddListener(() => guardGroup.behaviorSystem.SwitchBehavior("Fight"));
            guardGroup.behaviorSystem.behaviors = new IBehavior[] { guard, new EnemyFight(), new EnemyVictory() };
            guardGroup.behaviorSystem.initBehavior = "Guard";

            // The patrol group is at level 5 and walks between x 12 and x 18 at z 60. Facing -x at
            // yaw -90, its 8-long FOV reaches x 4, past the wall at x 8 that stands between it and
            // the path.
            var patrolGroup = Enemies("EnemyGroupB", new Vector3(12, 0, 60), -90, 5, flag, out var patrolFov);
            var route = Go("EnemyRouteB").AddComponent<WaypointSystem>();
            route.points = new[] { new Waypoint { position = new Vector3(12, 0, 60), idleTime = 1 }, new Waypoint { position = new Vector3(18, 0, 60), idleTime = 1 } };
            var patrol = new EnemyPatrol { FOV = patrolFov, waypointSystem = route, moveSpeed = 3 };
            patrol.onTargetInSight.AddListener(() => patrolGroup.behaviorSystem.SwitchBehavior("Fight"));
            patrolGroup.behaviorSystem.behaviors = new IBehavior[] { patrol, new EnemyFight(), new EnemyVictory() };
            patrolGroup.behaviorSystem.initBehavior = "Patrol";

            // Key, door and exit
            var key = Trigger<EnvMechanismKey>("Key", new Vector3(0, 0, 47), new Vector3(1, 2, 1));
            var keyHint = key.gameObject.AddComponent<HintDisplay>();
            keyHint.pfbHint = hint;
            keyHint.offset = new Vector2(0, 80);
            keyHint.showing = true;
            key.onEnter.AddListener(keyHint.Hide);
            // The sensor at z 52, 8 wide, is given the key and the door at z 55. The door's
            // timeline holds one player-inputs clip from 0 to 1.5 seconds.
            var sensor = Trigger<EnvMechanismSensor>("DoorSensor", new Vector3(0, 0, 52), new Vector3(8, 3, 1));
            sensor.key = key;
            var door = Go("Door", null, new Vector3(0, 0, 55)).AddComponent<EnvMechanismTarget>();
            door.playableDirector = door.gameObject.AddComponent<PlayableDirector>();
            var opening = ScriptableObject.CreateInstance<TimelineAsset>();
            Clip(opening.CreateTrack<PlayerInputsTrack>().CreateClip<PlayerInputsClip>(), 0, 1.5);
            door.playableDirector.playableAsset = opening;
            sensor.target = door;
            // The exit lies last along z, at 66, behind the door and the patrol.
            Trigger<ExitSensor>("Exit", new Vector3(0, 0, 66), new Vector3(10, 3, 2));

            // Managers
            var gameManager = Go("GameManager").AddComponent<GameManager>();
            // GameManager gets its own levels and reward calculator, read from the Data folder.
            gameManager.levels = Asset<LevelReferences>("levels.json");
            gameManager.rewardCalcuator = Asset<RewardCalculator>("rewards.json");
            var battleGo = Go("BattleSystem");
            var director = battleGo.AddComponent<PlayableDirector>();
            // The battle director is given the timeline built by BattleTimeline, carrying the
            // battle VFX prefab.
            director.playableAsset = BattleTimeline(battleVfx);
            battleGo.AddComponent<BattleSystem>().playableDirector = director;
        }

        /// <summary>
        /// Shared by the player and both enemy groups. The flag appears 120 above its owner.
        /// </summary>
        private static CharacterLevelDisplay LevelDisplay(GameObject owner, CharacterLevelFlag flag)
        {
            var display = owner.AddComponent<CharacterLevelDisplay>();
            display.pfbLevelFlag = flag;
            display.offset = new Vector2(0, 120);
            return display;
        }

        /// <summary>
        /// The params array is never null, so a follower with no points gets an empty array. Its
        /// behaviours are patrol at speed 2, follow at 12 stopping at 1.5, and fight. It starts in
        /// "Patrol".
        /// </summary>
        private static FollowerController Follower(string name, Vector3 position, params Waypoint[] points)
        {
            var go = Go(name, null, position, FollowerLayer);
            var collider = go.AddComponent<SphereCollider>();
            collider.isTrigger = true;
            collider.center = new Vector3(0, 0.5f, 0);
            go.AddComponent<NavMeshAgent>();
            var waypoints = go.AddComponent<WaypointSystem>();
            waypoints.points = points;
            var follower = go.AddComponent<FollowerController>();
            follower.anim = Model(go.transform);
            follower.activeModel = follower.anim.gameObject;
            follower.behaviorSystem = go.AddComponent<BehaviorSystem>();
            follower.behaviorSystem.behaviors = new IBehavior[]
            {
                new FollowerPatrol { waypointSystem = waypoints, moveSpeed = 2 },
                new FollowerFollow { moveSpeed = 12, stopDistance = 1.5f },
                new FollowerFight(),
            };
            follower.behaviorSystem.initBehavior = "Patrol";
            return follower;
        }

        private static T Shop<T>(string name, float x, int coinsRequired) where T : EnvShopSensor, new()
        {
            // Places a 4×3×2 trigger at x along z 22. ShopMaster is a child 2 units ahead in local
            // z.
            var shop = Trigger<T>(name, new Vector3(x, 0, 22), new Vector3(4, 3, 2));
            shop.coinsRequired = coinsRequired;
            shop.shopMaster = Go("ShopMaster", shop.transform, new Vector3(0, 0, 2)).transform;
            // The log listeners capture name, so each shop's messages are labelled with its own
            // name.
            shop.onSuccess.AddListener(() => Debug.Log($"{name}: granted"));
            shop.onFailed.AddListener(() => Debug.Log($"{name}: refused"));
            return shop;
        }

        private static EnemyGroup Enemies(string name, Vector3 position, float yaw, int level, CharacterLevelFlag flag, out EnemyFOV fov)
        {
            var go = Go(name, null, position);
            go.transform.rotation = Quaternion.Euler(0, yaw, 0);
            go.AddComponent<NavMeshAgent>();
            var group = go.AddComponent<EnemyGroup>();
            // _level is private and serialized, so it is set through JSON.
            Serialized(group, $"{{\"_level\":{level}}}");
            for (int i = 0; i < 2; i++)
            {
                // Two enemies at local x -0.75 and 0.75 (i × 1.5 - 0.75).
                var enemyGo = Go($"Enemy{i + 1}", go.transform, new Vector3(i * 1.5f - 0.75f, 0, 0), EnemyLayer);
                enemyGo.AddComponent<SphereCollider>().center = new Vector3(0, 0.5f, 0);
                enemyGo.AddComponent<NavMeshAgent>();
                var enemy = enemyGo.AddComponent<EnemyController>();
                enemy.anim = Model(enemyGo.transform);
                enemy.activeModel = enemy.anim.gameObject;
                // Priority 2 - i gives 2 to Enemy1 and 1 to Enemy2.
                Serialized(enemy, $"{{\"_priority\":{2 - i}}}");
            }
            // The FOV sits 0.5 above the group root, sees 8 units over 90 degrees, is blocked by
            // ObstacleLayer and targets PlayerLayer. It starts inactive.
            var fovGo = Go("FOV", go.transform, new Vector3(0, 0.5f, 0));
            fovGo.AddComponent<MeshFilter>();
            fovGo.AddComponent<MeshRenderer>();
            fov = fovGo.AddComponent<EnemyFOV>();
            fov.fovLength = 8;
            fov.fovAngle = 90;
            fov.obstacleLayer = 1 << ObstacleLayer;
            fov.targetLayer = 1 << PlayerLayer;
            fovGo.SetActive(false);
            group.levelDisplay = LevelDisplay(go, flag);
            // The behaviour system is left empty. The caller fills behaviors and initBehavior.
            group.behaviorSystem = go.AddComponent<BehaviorSystem>();
            return group;
        }

        private static TimelineAsset BattleTimeline(GameObject vfx)
        {
            var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            // Level flags run 0 to 2.5 seconds and player inputs 0 to 3.
            Clip(timeline.CreateTrack<BattleLevelFlagsTrack>().CreateClip<BattleLevelFlagsClip>(), 0, 2.5);
            Clip(timeline.CreateTrack<PlayerInputsTrack>().CreateClip<PlayerInputsClip>(), 0, 3);
            var control = timeline.CreateTrack<BattleControlTrack>();
            // Control clips run back to back: Rush 0 to 0.5, Fight 0.5 to 2.0, Result 2.0 to 2.5.
            // The cast reaches each clip's asset to set controls.
            foreach (var (controls, start, duration) in new[] { (EBattleControls.Rush, 0.0, 0.5), (EBattleControls.Fight, 0.5, 1.5), (EBattleControls.Result, 2.0, 0.5) })
                ((BattleControlClip)Clip(control.CreateClip<BattleControlClip>(), start, duration).asset).controls = controls;
            // The VFX clip spans 0.5 to 2.0, the same span as Fight, and appears 1 unit above the
            // player.
            var vfxClip = (BattleVFxClip)Clip(timeline.CreateTrack<BattleVFxTrack>().CreateClip<BattleVFxClip>(), 0.5, 1.5).asset;
            vfxClip.pfbVFx = vfx;
            vfxClip.positionOffsetWithPlayer = new Vector3(0, 1, 0);
            return timeline;
        }

        private static void BuildGameEnd()
        {
            var cameraGo = Go("Main Camera", null, new Vector3(0, 3, -10));
            cameraGo.tag = "MainCamera";
            cameraGo.AddComponent<Camera>();
            cameraGo.AddComponent<CinemachineBrain>();
            var virtualCamera = Go("VirtualCamera").AddComponent<CinemachineVirtualCamera>();
            var cameraFollow = Go("CameraFollow");

            // The element prefab's remaining-count text sits 1 above it and starts hidden.
            var elementGo = Go("Element");
            var element = elementGo.AddComponent<ElementController>();
            element.playableDirector = elementGo.AddComponent<PlayableDirector>();
            var remaining = Go("txtRemaining", elementGo.transform, new Vector3(0, 1, 0));
            element.textMesh = remaining.AddComponent<TextMeshPro>();
            remaining.SetActive(false);
            Engine.MakePrefab(elementGo);

            var trunkGo = Go("Trunk");
            var trunk = trunkGo.AddComponent<Trunk>();
            trunk.pfbElement = element;
            // Trunk points: the linked point is 6 up and elements spawn at the trunk origin. The
            // camera pivot is at (0,3,-10), the same offset as the main camera's start.
            trunk.trunkLinkedPoint = Go("LinkedPoint", trunkGo.transform, new Vector3(0, 6, 0)).transform;
            trunk.elementSpawnedPoint = Go("ElementPoint", trunkGo.transform).transform;
            trunk.cameraPivot = Go("CameraPivot", trunkGo.transform, new Vector3(0, 3, -10)).transform;
            trunk.textMesh = Go("txtGate", trunkGo.transform, new Vector3(2, 6, 0)).AddComponent<TextMeshPro>();
            // The loot sits at the trunk's left and starts inactive, with its own director and
            // text. The gate text is on the right.
            var lootGo = Go("Loot", trunkGo.transform, new Vector3(-2, 6, 0));
            trunk.lootController = lootGo.AddComponent<LootController>();
            trunk.lootController.playableDirector = lootGo.AddComponent<PlayableDirector>();
            trunk.lootController.textMesh = Go("txtLoot", lootGo.transform).AddComponent<TextMeshPro>();
            lootGo.SetActive(false);
            Engine.MakePrefab(trunkGo);

            var guiGo = Ui("GameEndGUI", Canvas("GameEndCanvas").transform);
            var gui = guiGo.AddComponent<GameEndGUI>();
            gui.txtLevel = Label("txtLevel", guiGo.transform);
            gui.txtCoin = Label("txtCoin", guiGo.transform);
            // The no-ads image and its label start hidden.
            gui.imgNoAds = Ui("imgNoAds", guiGo.transform).AddComponent<Image>();
            Label("txtNoAds", gui.imgNoAds.transform, "No ad to show");
            gui.imgNoAds.gameObject.SetActive(false);

            var manager = Go("GameEndManager").AddComponent<GameEndManager>();
            // GameEndManager gets its own levels and reward data, the trunk prefab, the follow
            // target, the virtual camera and the GUI.
            manager.levels = Asset<LevelReferences>("levels.json");
            manager.rewardCalcuator = Asset<RewardCalculator>("rewards.json");
            manager.pfbTrunk = trunk;
            manager.cameraFollow = cameraFollow.transform;
            manager.virtualCam = virtualCamera;
            manager.GUI = gui;
            // btnNext starts inactive and is stored on the GUI.
            gui.btnNext = Button("btnNext", guiGo.transform, manager.LoadNextLevel, active: false);
            var collect = Button("btnCollect", guiGo.transform, manager.StartGameEnd);
            // This listener is added after StartGameEnd, so the game end starts before btnCollect
            // hides itself.
            collect.onClick.AddListener(() => collect.gameObject.SetActive(false));
        }
    }
}
