/*
 * Base for follower behaviors. OnStart caches the system's Transform and FollowerController once,
 * so subclasses must call base.OnStart before using _transform or _follower.
 */
using UnityEngine;

namespace EvnoLor.Behaviors
{
    public abstract class IFollowerBehavior : IBehavior
    {
        protected Transform _transform;
        protected FollowerController _follower;

        public override void OnStart(BehaviorSystem system)
        {
            if (_transform == null)_transform = system.transform;
            if (_follower == null) _follower = system.GetComponent<FollowerController>();
        }
    }
}
