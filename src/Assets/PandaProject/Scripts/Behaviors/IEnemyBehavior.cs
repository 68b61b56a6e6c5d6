/*
 * Base for enemy behaviors: OnStart caches the owning BehaviorSystem's transform and EnemyGroup
 * the first time it runs, so subclasses must call base.OnStart before they use _transform or
 * _enemyGroup; later starts keep those references.
 */
using UnityEngine;

namespace EvnoLor.Behaviors
{
    public abstract class IEnemyBehavior : IBehavior
    {
        protected EnemyGroup _enemyGroup;

        protected Transform _transform;

        public override void OnStart(BehaviorSystem system)
        {
            if (_transform == null)
            {
                _transform = system.transform;
            }

            if (_enemyGroup == null)
            {
                //获取引用
                _enemyGroup = system.GetComponent<EnemyGroup>();
            }
        }
    }
}
