/*
 * Holds the player's running abilities. AddAbility replaces any ability with the same Id and
 * starts the new one, and Update ticks each ability and removes those that report finished,
 * calling OnEnd as they leave.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace EvnoLor.Player.Abilities
{
    /// <summary>
    /// 能力系统，永远挂载在Player上
    /// </summary>
    [RequireComponent(typeof(PlayerController))]
    public class AbilitySystem : MonoBehaviour
    {
        /// <summary>
        /// 执行特效所需的组件
        /// </summary>
        public PlayableDirector playableDirector;

        /// <summary>
        /// 被托管的能力列表
        /// </summary>
        private List<AbilityBase> _abilities = new List<AbilityBase>();

        /// <summary>
        /// 主体
        /// </summary>
        private PlayerController _player;

        private float _dt;

        /// <summary>
        /// 添加能力，该能力将很快投入使用
        /// </summary>
        /// <param name="newAbility">新的能力</param>
        public void AddAbility(AbilityBase newAbility)
        {
            // Removing first ends the old ability, so its OnEnd restores state before the new
            // OnStart changes it; adding the same Id again restarts the duration instead of
            // stacking.
            RemoveAbility(newAbility.Id);
            _abilities.Add(newAbility);
            // Relies on _player having been set in Awake.
            newAbility.OnStart(_player, this);
        }

        public void RemoveAbility(EAbilityId id)
        {
            if (_abilities.Count > 0)
            {
                // Walks backwards so RemoveAt does not skip the next entry.
                for (int j = _abilities.Count - 1; j >= 0; j--)
                {
                    if (_abilities[j].Id == id)
                    {
                        _abilities[j].OnEnd();
                        _abilities.RemoveAt(j);
                    }
                }
            }
        }

        private void Awake()
        {
            _player = GetComponent<PlayerController>();
        }

        // Update is called once per frame
        private void Update()
        {
            _dt = Time.deltaTime;
            if (_abilities.Count > 0)
            {
                for (int i = _abilities.Count - 1; i >= 0; i--)
                {
                    // OnUpdate runs before the finish test, so an ability that is finished from
                    // the start, like IncreaseFollowersAbility, gets one OnUpdate and is removed
                    // in the first Update after it was added.
                    _abilities[i].OnUpdate(_dt);
                    if (_abilities[i].IsFinished())
                    {
                        _abilities[i].OnEnd();
                        _abilities.RemoveAt(i);
                    }
                }
            }
        }
    }
}
