/*
 * Fight behavior: on start it turns on every member's NavMeshAgent with this behavior's speed and
 * stopping distance, lets the agents steer rotation, and then hands the whole EnemyGroup to
 * BattleSystem.Instance.Battle.
 */
using EvnoLor.Battle;
using EvnoLor.UI;
using Lab5Games;
using Lab5Games.Task;
using UnityEngine;
using UnityEngine.AI;

namespace EvnoLor.Behaviors
{
    public class EnemyFight : IEnemyBehavior
    {
        public override string Id => "Fight";

        public float moveSpeed = 25;

        public float stopDistance;

        public override void OnStart(BehaviorSystem system)
        {
            base.OnStart(system);

            _enemyGroup.ForEach(x =>
            {
                // Guard and Patrol switch the member agents off, so they are turned back on here
                // before the battle code moves them.
                x.Agent.enabled = true;
                x.Agent.isStopped = false;
                x.Agent.updateRotation = true;
                x.Agent.speed = moveSpeed;
                x.Agent.stoppingDistance = stopDistance;
            });

            BattleSystem.Instance.Battle(_enemyGroup);
        }

        public override void OnEnd(BehaviorSystem system)
        {
            
        }
        
        public override void OnUpdate(BehaviorSystem system, float deltaTime)
        {
            
        }
    }
}
