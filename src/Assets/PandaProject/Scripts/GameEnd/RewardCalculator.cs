/*
 * Asset holding the gate value of each reward, the number of elements per trunk (Step), and the
 * coin formula for a reward index.
 */
using Lab5Games;
using System;
using UnityEngine;

namespace EvnoLor.GameEnd
{
    [CreateAssetMenu]
    public class RewardCalculator : ScriptableObject
    {

        [Serializable]
        public class RewardData
        {
            public int gateValue;
        }


        [SerializeField]
        private RewardData[] _rewardDatas;

        [SerializeField]
        private int _step;

        public int Step { get => _step;}

        public float Calculate(float reward_id)
        {
            // Reduces to round(sqrt(id)) * id + 5: id 0 gives 5, id 2 gives 7 and id 4 gives 13.
            return Mathf.RoundToInt(Mathf.Sqrt(reward_id)) * 0.2f * (reward_id * 5f) + 5f;
        }

        public RewardData GetRewardData(int reward_id)
        {
            try
            {
                // An index outside the array is logged and returns null instead of throwing.
                return _rewardDatas[reward_id];
            }
            catch
            {
                DebugEx.Log(ELogType.Error, $"reward Id= {reward_id}, totalRewards= {_rewardDatas.Length}.");
                return null;
            }
            
        }
    }
}
