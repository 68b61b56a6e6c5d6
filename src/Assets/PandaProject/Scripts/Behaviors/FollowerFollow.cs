/*
 * Makes a follower trail an externally assigned target. Each update sends the agent to the
 * target's position, turns the follower's yaw toward the target's own yaw, and sets the move
 * animation value. OnStart resets the agent speed to moveSpeed, so a SetSpeed multiplier applied
 * earlier does not survive a restart. OnEnd clears the target, and nothing moves until a new one
 * is set.
 */
using UnityEngine;

namespace EvnoLor.Behaviors
{
    public class FollowerFollow : IFollowerBehavior
    {
        public float moveSpeed = 20;
        public float rotateSpeed = 20;
        public float stopDistance;

        [HideInInspector] public Transform target;
        public override string Id => "Follow";

        public void SetSpeed(float speedMultiplyer)
        {
            // Only changes the running agent. For example, moveSpeed 20 with a multiplier of 1.5
            // gives speed 30, until the next OnStart writes 20 again.
            _follower.Agent.speed = moveSpeed*speedMultiplyer;
        }

        public override void OnStart(BehaviorSystem system)
        {
            base.OnStart(system);


            _follower.Agent.enabled = true;
            _follower.Agent.isStopped = false;
            // Agent rotation is off because Rotation copies the target's facing rather than the
            // path direction.
            _follower.Agent.updateRotation = false;
            _follower.Agent.speed = moveSpeed;
            _follower.Agent.stoppingDistance = stopDistance;
        }

        public override void OnEnd(BehaviorSystem system) 
        {
            target = null;
        }

        public override void OnUpdate(BehaviorSystem system, float deltaTime)
        {
            FollowTarget( );
            Rotation(deltaTime);
            HandleAnimations();
        }

        private void FollowTarget() 
        {
            if (target != null) _follower.Agent.SetDestination(target.position);
        }

        private void Rotation(float deltaTime)
        {
            if (target != null)
            {
                var targetAngles = _transform.eulerAngles;
                targetAngles.y = target.eulerAngles.y;
                var targetRotation = Quaternion.Euler(targetAngles);

                // The slerp factor is rotateSpeed times deltaTime. At 20 and 0.05 s it is 1, which
                // snaps straight to the target yaw, and larger factors are clamped the same way.
                _transform.rotation = Quaternion.Slerp(_transform.rotation, targetRotation, rotateSpeed * deltaTime);
            }
        }
        
        private void HandleAnimations()
        {
            // A normalized velocity has length 1 when moving and 0 when still, so the move
            // parameter is effectively binary.
            _follower.anim.SetFloat(Globals.ANIM_PARAMETER_MOVE,_follower.Agent.velocity.normalized.magnitude);
        }
    }
}
