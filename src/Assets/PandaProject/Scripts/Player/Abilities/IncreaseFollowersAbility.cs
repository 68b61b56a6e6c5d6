/*
 * Instant ability: on start it spawns _numOfSpawned follower prefabs around the player and
 * registers each with GameManager and the player. It then reports itself finished, so
 * AbilitySystem drops it on its next Update.
 */
using EvnoLor.Player.Abilities;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

namespace EvnoLor.Player.Abilities
{
    public class IncreaseFollowersAbility : AbilityBase
    {
        public override EAbilityId Id => EAbilityId.IncreaseFollowers;

        private int _numOfSpawned;

        private FollowerController _prefab;

        public IncreaseFollowersAbility(int numOfSpawned, FollowerController prefab, PlayableAsset playableAsset) : base(playableAsset)
        {
            _numOfSpawned = numOfSpawned;
            _prefab = prefab;
        }

        public override void OnStart(PlayerController player, AbilitySystem system)
        {
            base.OnStart(player, system);
            Ability();
        }

        public override void OnEnd()
        {
            base.OnEnd();
        }

        public override void OnUpdate(float deltaTime)
        {
        }

        public override void Ability()
        {
            var pos = player.transform.position;

            for (int i = 0; i < _numOfSpawned; i++)
            {
                // Each follower lands at a random offset of up to one unit on X and Z from the
                // player's position, with a random facing about Y; a count of zero or less spawns
                // nothing.
                var obj = Object.Instantiate(_prefab, 
                    pos + new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)), 
                    Quaternion.Euler(0, Random.Range(0f, 360f), 0f));

                GameManager.Instance.AddNewFollower(obj);

                player.AddFollower(obj);
            }
        }

        public override bool IsFinished()
        {
            return true;
        }
    }
}
