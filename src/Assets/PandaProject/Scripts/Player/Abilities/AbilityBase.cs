/*
 * Base class for player abilities run by AbilitySystem. The system calls OnStart when an ability
 * is added, then OnUpdate and IsFinished every frame, and OnEnd when the ability finishes or is
 * replaced. OnStart stores the owning player and system, and if a PlayableAsset was given it plays
 * it on the system's PlayableDirector.
 */
using Lab5Games;
using Lab5Games.Task;
using UnityEngine;
using UnityEngine.Playables;

namespace EvnoLor.Player.Abilities
{
    /// <summary>
    /// 技能基类
    /// </summary>
    public abstract class AbilityBase
    {
        /// <summary>
        /// 技能的唯一Id
        /// </summary>
        public abstract EAbilityId Id { get; }

        /// <summary>
        /// 技能的所属玩家
        /// </summary>
        public PlayerController player { get; private set; }

        /// <summary>
        /// 能力系统
        /// </summary>
        public AbilitySystem system { get; private set; }

        protected PlayableAsset _playableAsset;

        public AbilityBase(PlayableAsset playableAsset)
        {
            _playableAsset = playableAsset;
        }

        /// <summary>
        /// 技能开始时会被调用
        /// </summary>
        /// <param name="player">技能拥有者</param>
        public virtual void OnStart(PlayerController player, AbilitySystem system)
        {
            // player and system stay null until this runs, so subclasses must call base.OnStart
            // before Ability or anything else that reads them.
            this.player = player;
            this.system = system;
            DebugEx.Log(ELogType.Info, $"Player ability is active, Id= {Id}.");
            if (_playableAsset != null)
            {
                system.playableDirector.Play(_playableAsset);
            }
        }

        /// <summary>
        /// 每帧会被调用
        /// </summary>
        public abstract void OnUpdate(float deltaTime);

        /// <summary>
        /// 技能执行
        /// </summary>
        public abstract void Ability();

        /// <summary>
        /// 技能是否完成持续
        /// </summary>
        /// <returns></returns>
        public abstract bool IsFinished();

        /// <summary>
        /// 技能被引擎抛弃时调用
        /// </summary>
        public virtual void OnEnd()
        {
            DebugEx.Log(ELogType.Info, $"Player ability is inactive, Id= {Id}.");
        }
    }
}
