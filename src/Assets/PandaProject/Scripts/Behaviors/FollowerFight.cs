/*
 * Puts a follower into combat: on start it re-enables its navigation agent, lets the agent steer
 * rotation itself, applies this behavior's speed and stopping distance, and raises the attack
 * animation flag. Ending clears that flag, and nothing happens per frame.
 */
using UnityEngine;

namespace EvnoLor.Behaviors
{
    public class FollowerFight : IFollowerBehavior
    {
        public float moveSpeed = 25;
        public float stopDistance;
        public override string Id => "Fight";

        public override void OnStart(BehaviorSystem system)
        {
            base.OnStart(system);


            _follower.Agent.enabled = true;
            _follower.Agent.isStopped = false;
            _follower.Agent.updateRotation = true;
            _follower.Agent.speed = moveSpeed;
            _follower.Agent.stoppingDistance = stopDistance;
            
            _follower.anim.SetBool(Globals.ANIM_PARAMETER_ATTACK,true);
        }

        public override void OnEnd(BehaviorSystem system) 
        {
            _follower.anim.SetBool(Globals.ANIM_PARAMETER_ATTACK, false);
        }

        public override void OnUpdate(BehaviorSystem system, float deltaTime)
        {
        }
    }
}
