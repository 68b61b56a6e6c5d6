/*
 * Runs the end-of-level sequence: it stacks Trunk objects, fills them one element at a time up to
 * the level's value, and pays coin rewards as gate values are reached. It then offers the next
 * level, sometimes behind a fullscreen ad. Awake copies the static INIT_* values into fields, and
 * Start calls Init to build the trunks, place leftover elements and aim the camera. StartGameEnd
 * launches the timed spawning task. Each trunk holds rewardCalcuator.Step elements, and element n
 * goes on the trunk with id (n - 1) / Step.
 */
using Cinemachine;
using DG.Tweening;
using EvnoLor.UI;
using Lab5Games;
using Lab5Games.Task;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

namespace EvnoLor.GameEnd
{
    public class GameEndManager : MonoBehaviour
    {
        #region Static_Data
        /// <summary>
        /// Read once in Awake, so these statics must be set before this component wakes.
        /// INIT_REWARD_ID has no initializer and starts at 0.
        /// </summary>
        public static int INIT_REWARD_ID;

        public static int INIT_PLAYER_COINS = 0;

        public static int INIT_VALUE = 0;

        public static int INIT_GET_VALUE = 0;
        #endregion


        public LevelReferences levels;

        public float elementSpawnRate = 0.22f;

        public float lootTime = 1f;

        /// <summary>
        /// Trunk pfb
        /// </summary>
        public Trunk pfbTrunk;

        /// <summary>
        /// 起始值
        /// </summary>
        public int initValue;

        /// <summary>
        /// 已最大化可获取值
        /// </summary>
        public int getValue;

        /// <summary>
        /// Index of the next reward gate in rewardCalcuator; SpawnElementsTask advances it each
        /// time a gate is reached.
        /// </summary>
        public int rewardId;

        /// <summary>
        /// 初始玩家金币数
        /// </summary>
        public int initCoins;

        //generate
        private List<Trunk> _trunks;

        //generate
        private int _initTrunkId;

        //generate
        /// <summary>
        /// 需要生成的树干数量
        /// </summary>
        private int _needTrunks;

        public RewardCalculator rewardCalcuator;

        public Transform cameraFollow;

        public CinemachineVirtualCamera virtualCam;

        public GameEndGUI GUI;

        public void Init()
        {
            GUI.txtLevel.SetText(getValue.ToString());
            GUI.txtCoin.SetText(initCoins.ToString());
            InitTrunks();
            InitElements();
            InitCamera();
            DebugEx.Log(ELogType.Gameplay, $"Game end...");
            DebugEx.Log(ELogType.Info, $"initValue= {INIT_VALUE}, getValue= {INIT_GET_VALUE}, initPlayerCoins= {initCoins}.");
        }

        #region Initial

        private void InitTrunks()
        {
            _trunks = new List<Trunk>();
            // Id of the trunk holding the starting value; trunks below this id are never built.
            _initTrunkId = initValue / rewardCalcuator.Step;

            // Example with Step 10, initValue 23 and getValue 15: the first trunk has id 2, and (3
            // + 15) / 10 = 1.8 rounds up to 2, plus the one added below, so trunks 2, 3 and 4 are
            // created.
            _needTrunks = Mathf.CeilToInt((initValue % rewardCalcuator.Step + getValue) / (float)rewardCalcuator.Step);

            ++_needTrunks; //trunk_0, should always be displayed.

            DebugEx.Log(ELogType.Gameplay, $"initTrunkId= {_initTrunkId}, needTrunks = {_needTrunks}.");

            // g_value becomes the sum of the gate values of all rewards before rewardId; v is the
            // value at which the current reward's gate closes.
            int g_value = 0;

            //find reward_id which value greater than init_value;
            for (int i = 0; i < rewardId; i++)
            {
                g_value += rewardCalcuator.GetRewardData(i).gateValue;
            }
            int reward_id = rewardId;
            int v = g_value + rewardCalcuator.GetRewardData(reward_id).gateValue;

            for (int i = 0; i < _needTrunks; i++)
            {
                int trunk_id = _initTrunkId + i;
                var trunk = Instantiate(pfbTrunk);
                trunk.gameObject.name = $"Trunk({trunk_id})";
                // Each trunk is labelled with g_value plus the value at its top, so with g_value 0
                // and Step 10, trunk 2 reads 30. When a label equals v, that trunk's loot object
                // is shown and v moves on by the next reward's gate.
                int tv = g_value + (trunk_id+1) * rewardCalcuator.Step;
                trunk.textMesh.SetText(Convert.ToString(tv));
                _trunks.Add(trunk);

                if (tv == v)
                {
                    trunk.lootController.gameObject.SetActive(true);
                    ++reward_id;
                    v += rewardCalcuator.GetRewardData(reward_id).gateValue;
                }
                
                // Trunks after the first are chained at the previous trunk's link point; the first
                // keeps the prefab's position.
                if (i > 0)
                {
                    trunk.transform.position = _trunks[i-1].trunkLinkedPoint.position;
                }
            }
        }

        private void InitElements()
        {
            // Only the part of initValue that falls within the first trunk is shown: 23 with Step
            // 10 places 3 elements, and an exact multiple places none.
            int num = initValue % rewardCalcuator.Step;
            for (int i = 0; i < num; i++)
            {
                _trunks[0].CreateElement();
            }
        }

        private void InitCamera()
        {
            // The camera starts at the first trunk; SpawnElementsTask moves the follow target as
            // elements are added.
            cameraFollow.position = _trunks[0].cameraPivot.position;
            virtualCam.Follow = cameraFollow;
        }
        #endregion

        #region logic
        public void StartGameEnd()
        {
            SpawnElements();
        }

        public void LoadNextLevel()
        {
            // If an ad is due it is shown. Closing it loads the level, quitting shows it again,
            // and a failure shows the no-ads image without loading. Otherwise the ad counter is
            // reset and the level loads at once.
            if (Singleton<MelravanAdsManager>.Instance.NeedWatchFullscreenAd())
            {
                Singleton<MelravanAdsManager>.Instance.CountFullscreenAd();
                Singleton<MelravanAdsManager>.Instance.fullscreenAd.Show(OnVideoClose, OnVideoQuit, OnVideoFail);
            }
            else
            {
                Singleton<MelravanAdsManager>.Instance.ResetFullscreenAd();
                NextLevel();
            }
        }

        private void OnVideoClose()
        {
            NextLevel();
        }

        private void OnVideoQuit()
        {
            Singleton<MelravanAdsManager>.Instance.fullscreenAd.Show(OnVideoClose, OnVideoQuit, OnVideoFail);
        }

        private void OnVideoFail()
        {
            GUI.imgNoAds.gameObject.SetActive(true);
        }

        public void NextLevel()
        {
            // Loads, by build index, the scene that levels maps to GameManager.CurrentLevelId.
            LevelReferences.Level curLevel = levels.GetLevelById(GameManager.CurrentLevelId);

            DebugEx.Log(ELogType.Gameplay, $"load next level= {curLevel.SceneName}.");

            SceneManager.LoadScene(curLevel.SceneBuildIndex);
        }
        #endregion

        /// <summary>
        /// 生成Element流程
        /// </summary>
        private void SpawnElements()
        {
            UTask.CreateTask(SpawnElementsTask(getValue));
        }

        private IEnumerator SpawnElementsTask(int c)
        {
            yield return Yielders.GetWaitTimes(elementSpawnRate);

            var data = rewardCalcuator.GetRewardData(rewardId);
            ElementController lastElement = null;

            int accCoins = 0; //已获得总奖励
            // nextGate is compared with the absolute element number n and grows by the gate value
            // of each reward that is reached.
            int nextGate = data.gateValue; //下一个门值
            int remainingValue = nextGate;//门值剩余


            for (int i = 1; i <= c; i++)
            {
                int n = initValue + i;
                // Example with Step 10 and first trunk id 2: n = 24 gives 23 / 10 = 2, which is
                // index 0, and n = 31 gives 3, which is index 1. Max keeps n - 1 from going below
                // zero.
                int tmp_id = (Mathf.Max(n - 1, 0)) / rewardCalcuator.Step; //top id
                int find_id = tmp_id - _initTrunkId;

                lastElement = _trunks[find_id].CreateElement();
                lastElement.playableDirector.Play();
                cameraFollow.position = _trunks[find_id].cameraPivot.position;


                yield return Yielders.GetWaitTimes(elementSpawnRate);

                remainingValue = nextGate - n;

                // Example with initValue 23 and gate 30: the count reaches zero at i = 7, n = 30.
                // The reward is then paid, shown on that trunk and the next gate added, followed
                // by a pause of lootTime.
                if (remainingValue == 0)
                {
                    //获取礼品，并且计算下一个门值
                    int get_coins = (int)rewardCalcuator.Calculate(rewardId);
                    accCoins += get_coins;
                    GUI.txtCoin.SetText(Convert.ToString(initCoins + accCoins));
                    //把资源给树干
                    _trunks[find_id].Loot(get_coins);
                    //资源完成，找下一个门值
                    ++rewardId;
                    data = rewardCalcuator.GetRewardData(rewardId);
                    nextGate += data.gateValue;
                    DebugEx.Log(ELogType.Info, $"getCoins= {get_coins}, accCoins= {accCoins}, newRewardId= {rewardId}.");

                    yield return Yielders.GetWaitTimes(lootTime);
                }
            }

            DebugEx.Log(ELogType.Info, $"endPlayerCoins= {initCoins + accCoins}.");
            // A gate that was only partly filled is reported on the last spawned element as the
            // number still missing.
            if (remainingValue > 0)
            {
                lastElement.textMesh.gameObject.SetActive(true);
                lastElement.textMesh.SetText(Convert.ToString(remainingValue));
            }

            //显示可用的UI组件
            GUI.btnNext.gameObject.SetActive(true);
        }



        private void Awake()
        {
            // Copied here so that Init, which runs from Start, sees these values.
            rewardId = INIT_REWARD_ID;
            initValue = INIT_VALUE;
            getValue = INIT_GET_VALUE;
            initCoins = INIT_PLAYER_COINS;
        }

        // Start is called before the first frame update
        private void Start()
        {
            Init();
        }
    }
}
