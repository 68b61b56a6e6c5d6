/*
 * Timed ability that doubles the player's speedMultiplyer and the speed of followers whose active
 * behavior is FollowerFollow, then sets both back to 1 when the duration runs out.
 */
using UnityEngine;
using UnityEngine.Playables;
using EvnoLor.Behaviors;

namespace EvnoLor.Player.Abilities
{
    public class SpeedUpAbility : AbilityBase
    {
        public override EAbilityId Id => EAbilityId.SpeedUp;

        /// <summary>
        /// default speed multiplyer
        /// </summary>
        public const float DEFAULT_SPEED_MULTIPLYER = 1.0f;
        public const float NEW_SPEED_MULTIPLYER = 2f;

        public SpeedUpAbility(float duration, PlayableAsset playableAsset): base(playableAsset)
        {
            this._duration = duration;
        }

        public override void OnStart(PlayerController player, AbilitySystem system)
        {
            base.OnStart(player, system);
            Ability();
        }

        public override void OnEnd()
        {
            base.OnEnd();
            player.speedMultiplyer = DEFAULT_SPEED_MULTIPLYER;
            // The same filter applies here: followers that are not in FollowerFollow at this
            // moment are left as they are.
            player.ForEach(x =>
            {
                //已完成加速以恢复
                var behav = x.behaviorSystem.Active as FollowerFollow;
                behav?.SetSpeed(DEFAULT_SPEED_MULTIPLYER);
            });
        }

        public override void OnUpdate(float deltaTime)
        {
            _duration -= deltaTime;
        }

        public override void Ability()
        {
            player.speedMultiplyer = NEW_SPEED_MULTIPLYER;
            // Only followers in FollowerFollow at this moment are sped up; the null-conditional
            // call skips the rest, and a follower that enters FollowerFollow later is not changed
            // here.
            player.ForEach(x =>
            {
                var behav = x.behaviorSystem.Active as FollowerFollow;
                behav?.SetSpeed(NEW_SPEED_MULTIPLYER);
            });
        }

        public override bool IsFinished()
        {
            return _duration <= 0f;
        }

        private float _duration;

        
    }
}
