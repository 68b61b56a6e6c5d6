/*
 * Runs one level from setup to the switch into the end scene, and keeps the coin total saved in
 * PlayerPrefs. StartGame finds the scene's player, followers and enemy groups, initializes them
 * and raises the static GameRunning flag. GameCompleted does several things in order: it clears
 * that flag, advances and saves the level index, copies pre-reward values into GameEndManager's
 * static fields, converts followers into coins, and starts loading the GameEnd scene. Static
 * fields outlive scene loads, which is how CurrentLevelId and CanAutoStartGame reach the next
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Lab5Games.Task;
using System;
using Lab5Games;
using EvnoLor.GameEnd;
using Cinemachine;

namespace EvnoLor
{
    public class GameManager : Singleton<GameManager>
    {
        #region Parameters
        public LevelReferences levels;
        public RewardCalculator rewardCalcuator;

        public float sceneSwitchDuration = 1.5f;
        #endregion

        #region Public Properties        
        [HideInInspector]
        public PlayerController player;

        [HideInInspector]
        public List<FollowerController> followers;

        [HideInInspector]
        public List<EnemyGroup> enemyGroups;

        public static bool GameRunning;
        public static int CurrentLevelId;
        public static bool CanAutoStartGame;

        /// <summary>
        /// Every assignment through this property also saves the total to PlayerPrefs; writing
        /// _playerCoins directly does not.
        /// </summary>
        public int PlayerCoins
        {
            get { return _playerCoins; }
            set
            {
                _playerCoins = value;
                PlayerPrefs.SetInt(Globals.PLAYERPREFS_COIN, _playerCoins);
            }
        }
        #endregion

        #region Private Properties
        private int _playerCoins;
        #endregion

        #region Public Events
        public UnityEngine.Events.UnityEvent onComplete;
        #endregion

        #region Public Methods
        /// <summary>
        /// The lists come from scene-wide searches, so objects created later are missing unless
        /// added through AddNewFollower; followers and enemy groups are initialized before the
        /// player.
        /// </summary>
        public void StartGame()
        {
            player = FindObjectOfType<PlayerController>();
            followers = new List<FollowerController>(FindObjectsOfType<FollowerController>());
            enemyGroups = new List<EnemyGroup>(FindObjectsOfType<EnemyGroup>());

            foreach (var follower in followers)
            {
                follower.Init();
            }

            foreach (var enemyGroup in enemyGroups)
            {
                enemyGroup.Init();
            }

            player.Init();

            GameRunning = true;

            DebugEx.Log(ELogType.Log, "Game Started.");
        }

        public void GameCompleted()
        {
            GameRunning = false;
            CurrentLevelId++;
            PlayerPrefs.SetInt(Globals.PLAYERPREFS_LEVEL, CurrentLevelId);

            // PrepareGameEndData must run first, because CalculatePlayerGetCoins overwrites the
            // saved followers, reward id and coins that it snapshots.
            PrepareGameEndData();
            CalculatePlayerGetCoins();
            player.ToggleInput(false);
            // The active Cinemachine camera is retargeted to the player's CamLookAt child before
            // the tween plays, but only when a camera tween is assigned.
            if (player.cameraUpTween != null)
            {
                ((CinemachineVirtualCamera)Camera.main.gameObject.GetComponent<CinemachineBrain>().ActiveVirtualCamera).Follow = player.transform.Find("CamLookAt");
                player.cameraUpTween.DOPlay();
            }
            UTask.CreateTask(LoadGameEndTask(), null, true);

            onComplete.Invoke();

            DebugEx.Log(ELogType.Log, "Game Completed.");
        }

        private void PrepareGameEndData()
        {
            GameEndManager.INIT_REWARD_ID = PlayerPrefs.GetInt(Globals.PLAYERPREFS_REWARD_ID, 0);
            GameEndManager.INIT_PLAYER_COINS = PlayerCoins;
            GameEndManager.INIT_VALUE = PlayerPrefs.GetInt(Globals.PLAYERPREFS_FOLLOWER, 0);
            GameEndManager.INIT_GET_VALUE = player.Level;
        }
        
        /// <summary>
        /// Adds the player's level to the saved leftover followers, then pays rewards one by one:
        /// while the pool reaches the current gateValue, it earns Calculate(rewardId) coins, spends
        /// gateValue and moves to the next id. Example: 3 saved plus level 5 gives 8; with gate 5
        /// at id 0 and 10 at id 1, one reward is paid, 3 remain, and id 1 is saved for the next
        /// level.
        /// </summary>
        private void CalculatePlayerGetCoins()
        {
            DebugEx.Log(ELogType.Warning, "Calculate get coins...");

            int initFollowers = PlayerPrefs.GetInt(Globals.PLAYERPREFS_FOLLOWER, 0);
            int finalFollowers = initFollowers + player.Level;

            DebugEx.Log(ELogType.Log, $"initFollowers= {initFollowers}, playerLevel= {player.Level}, finalFollowers= {finalFollowers}, initCoins= {_playerCoins}.");

            int getCoins = 0;
            int rewardId = PlayerPrefs.GetInt(Globals.PLAYERPREFS_REWARD_ID, 0);
            RewardCalculator.RewardData rewardData = rewardCalcuator.GetRewardData(rewardId);
            while (finalFollowers >= rewardData.gateValue)
            {
                int calculateValue = (int)rewardCalcuator.Calculate(rewardId);
                getCoins += calculateValue;
                finalFollowers -= rewardData.gateValue;
                rewardId++;
                rewardData = rewardCalcuator.GetRewardData(rewardId);

                DebugEx.Log(ELogType.Log, $"getCoins= {calculateValue}, accCoins= {getCoins}, newRewardId= {rewardId}.");
            }

            PlayerPrefs.SetInt(Globals.PLAYERPREFS_FOLLOWER, finalFollowers);
            PlayerPrefs.SetInt(Globals.PLAYERPREFS_REWARD_ID, rewardId);

            PlayerCoins += getCoins;
            DebugEx.Log(ELogType.Log, $"endPlayerCoins= {PlayerCoins}.");
        }

        /// <summary>
        /// Activation is held back until two things are true: loading has reached 0.9, where
        /// Unity's async progress pauses while activation is disallowed, and at least
        /// sceneSwitchDuration real seconds have passed. With 1.5, a load that finishes in 0.3 s
        /// still waits until 1.5 s.
        /// </summary>
        private System.Collections.IEnumerator LoadGameEndTask()
        {
            var op = SceneManager.LoadSceneAsync("GameEnd");
            op.allowSceneActivation = false;

            float startTime = Time.realtimeSinceStartup;

            while (op.isDone == false)
            {
                if (op.progress >= 0.9f && Time.realtimeSinceStartup - startTime > sceneSwitchDuration)
                {
                    op.allowSceneActivation = true;
                }

                yield return Yielders.EndOfFrame;
            }
        }

        public void AddNewFollower(FollowerController newFollower)
        {
            newFollower.Init();
            followers.Add(newFollower);
        }
        #endregion

        #region MonoBehaviour Functions
        private void Awake()
        {
            _playerCoins = PlayerPrefs.GetInt(Globals.PLAYERPREFS_COIN, 0);
        }

        private void Start()
        {
            if (CanAutoStartGame)
            {
                this.StartGame();
            }

            // The shown level is one-based: CurrentLevelId 0 displays as 1.
            UI.UIManager.Instance.mainUI.gameLevel.SetText(Convert.ToString(CurrentLevelId + 1));
            UI.UIManager.Instance.mainUI.SetCoinCounter(_playerCoins);
        }
        #endregion
    }
}
