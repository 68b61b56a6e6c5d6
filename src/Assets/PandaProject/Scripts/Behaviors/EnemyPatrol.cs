/*
 * Patrol behavior: the group's own NavMeshAgent walks the waypoints of waypointSystem in order,
 * looping back to the first, while member agents stay off. On arrival it pauses for that
 * waypoint's idleTime, through UTimer or at once, before GoToNextWaypoint sets the next
 * destination. Facing is handled in Rotation because the agent's rotation update is off. The move
 * animation follows the agent's velocity, and onTargetInSight fires on every frame the target is
 * seen.
 */
using UnityEngine;
using UnityEngine.AI;
using Lab5Games.Task;
using EvnoLor.Player.Events;

namespace EvnoLor.Behaviors
{
    public class EnemyPatrol : IEnemyBehavior
    {
        public override string Id => "Patrol";

        public float moveSpeed = 20f;

        public float rotateSpeed = 20f;

        public float stopDistance;

        public EnemyFOV FOV;

        public WaypointSystem waypointSystem;

        // gen
        private int _waypointId;

        //gen
        private bool _idleWaiting;

        public BetterEvent onTargetInSight;

        public override void OnStart(BehaviorSystem system)
        {
            base.OnStart(system);

            _waypointId = 0;
            _idleWaiting = false;

            _enemyGroup.Agent.enabled = true;
            _enemyGroup.Agent.isStopped = false;
            // Rotation() turns the transform toward the agent's steering target, so the agent must
            // not rotate it as well.
            _enemyGroup.Agent.updateRotation = false; //Pay attention
            _enemyGroup.Agent.speed = moveSpeed;
            _enemyGroup.Agent.stoppingDistance = stopDistance;
            // With no waypoints no destination is set, and OnUpdate also skips the arrival check.
            if (waypointSystem.PointSize > 0)
            {
                _enemyGroup.Agent.SetDestination(GetWaypoint().position);
            }

            _enemyGroup.ForEach(x =>
            {
                x.Agent.enabled = false;
            });

            FOV.gameObject.SetActive(true);
        }

        public override void OnEnd(BehaviorSystem system)
        {
            _idleWaiting = false;
            _enemyGroup.Agent.enabled = false;
            FOV.gameObject.SetActive(false);
        }

        public override void OnUpdate(BehaviorSystem system, float deltaTime)
        {

            if (waypointSystem.PointSize > 0 && !_idleWaiting && IsReachedWaypoint(_enemyGroup.Agent))
            {
                // Set before scheduling, so later frames where the agent is still stopped do not
                // queue a second wait.
                _idleWaiting = true;
                float time = GetWaypoint().idleTime;
                if (time > 0f)
                {
                    UTimer.CreateTask(GoToNextWaypoint, time);
                }
                else
                {
                    GoToNextWaypoint(null);
                }
            }

            Rotation(deltaTime);
            HandleAnimations();

            //视野检测
            if (FOV.IsTargetInSight())
            {
                onTargetInSight.Invoke();
            }
        }

        /// <summary>
        /// 按id找waypoint
        /// </summary>
        /// <returns></returns>
        private Waypoint GetWaypoint()
        {
            return waypointSystem.GetWaypointById(_waypointId);
        }

        private bool IsReachedWaypoint(NavMeshAgent agent)
        {
            if (!agent.pathPending)
            {
                if (agent.remainingDistance <= agent.stoppingDistance)
                {
                    // Arrival needs a finished path calculation, a remaining distance within the
                    // stopping distance, and either no path or a speed below about 0.03 (squared
                    // speed under 0.001).
                    if (!agent.hasPath || agent.velocity.sqrMagnitude < 0.001f)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void GoToNextWaypoint(UTimer uTimer)
        {
            // A call that comes when no wait is pending, for example after OnEnd cleared the flag,
            // does nothing.
            if (!_idleWaiting)
            {
                return;
            }
            _idleWaiting = false;
            ++_waypointId;
            // Wraps the index, so with 3 waypoints the order is 0, 1, 2, 0, 1, and so on.
            if (_waypointId == waypointSystem.PointSize)
            {
                _waypointId = 0;
            }
            _enemyGroup.Agent.SetDestination(GetWaypoint().position);
        }

        private void HandleAnimations()
        {
            bool moving = _enemyGroup.Agent.velocity != Vector3.zero;
            _enemyGroup.ForEach(x =>
            {
                x.anim.SetFloat(Globals.ANIM_PARAMETER_MOVE, moving ? 1f : 0f);
            });
        }


        private void Rotation(float deltaTime)
        {
            //源点向路径点连线方向
            Vector3 dir = _enemyGroup.Agent.steeringTarget - _transform.position;
            // LookRotation cannot take a zero vector, so when the steering target is at the
            // current position the present facing is kept.
            if (dir == Vector3.zero)
            {
                dir = _transform.forward;
            }

            //通过连线方向求四元数
            Quaternion toRot = Quaternion.LookRotation(dir);

            // The factor rotateSpeed * deltaTime is the share of the remaining angle covered this
            // frame; 20 at 60 fps turns about a third of the way each frame. Slerp clamps factors
            // above 1, so those snap straight to the target.
            _transform.rotation = Quaternion.Slerp(_transform.rotation, toRot, rotateSpeed * deltaTime);
        }

    }
}
