/*
 * Walks a follower around a WaypointSystem in a loop. OnStart resets to waypoint 0 and sends the
 * agent there, or disables the agent when there are no points. Each update, once the agent has
 * arrived and no wait is pending, it sets _idleWaiting and calls GoToNextWaypoint, either at once
 * or after the waypoint's idleTime through a UTimer task. GoToNextWaypoint advances the index with
 * wraparound and sets the new destination. Rotation faces the agent's next steering point, and the
 * move animation is 1 or 0 depending on velocity.
 */
using Lab5Games.Task;
using UnityEngine;
using UnityEngine.AI;

namespace EvnoLor.Behaviors
{
    public class FollowerPatrol : IFollowerBehavior
    {
        public float moveSpeed = 20;
        public float rotateSpeed = 20;
        public float stopDistance;

        public WaypointSystem waypointSystem;
        /// <summary>
        /// Index passed to GetWaypointById, kept in the range 0 to PointSize-1 by GoToNextWaypoint.
        /// </summary>
        private int _waypointId;
        /// <summary>
        /// True from arrival until departure. It stops arrival from being handled again every
        /// frame, and because OnEnd clears it, a delayed GoToNextWaypoint that fires after the
        /// behavior ends does nothing.
        /// </summary>
        private bool _idleWaiting;

        public override string Id => "Patrol";

        public override void OnStart(BehaviorSystem system)
        {
            base.OnStart(system);

            _waypointId = 0;
            _idleWaiting = false;

            _follower.Agent.updateRotation = false;
            _follower.Agent.speed = moveSpeed;
            _follower.Agent.stoppingDistance = stopDistance;
            
            if (waypointSystem.PointSize > 0)
            {
                _follower.Agent.enabled = true;
                _follower.Agent.isStopped = false;
                _follower.Agent.SetDestination(GetWaypoint().position);
            }
            else
            {
                _follower.Agent.enabled = false;
            }
        }

        public override void OnEnd(BehaviorSystem system)
        {
            _idleWaiting = false;
        }

        public override void OnUpdate(BehaviorSystem system, float deltaTime)
        {
            if (waypointSystem.PointSize > 0)
            {
                // Handle arrival once per waypoint, only while no departure is already pending.
                if (!_idleWaiting && IsReachedWaypoint(_follower.Agent))
                {
                    _idleWaiting = true;
                    var idleTime = GetWaypoint().idleTime;
                    if (idleTime > 0) UTimer.CreateTask(GoToNextWaypoint, idleTime, true);
                    else GoToNextWaypoint(null);
                }
            }
            
            Rotation(deltaTime);
            HandleAnimations();
        }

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
                    // Counts as arrived when the agent has no path, or when it has nearly stopped.
                    // A squared speed below 0.001 means a speed below about 0.03.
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
            // Ignores timer callbacks that arrive after OnEnd or a restart has cleared the wait.
            if (!_idleWaiting) return;
            _idleWaiting = false;
            _waypointId++;
            // Wraps the index: with 3 points, index 2 becomes 3 and then resets to 0.
            if (_waypointId == waypointSystem.PointSize)
            {
                _waypointId = 0;
            }

            _follower.Agent.SetDestination(GetWaypoint().position);
        }

        private void HandleAnimations()
        {
            bool move = (_follower.Agent.velocity != Vector3.zero);
            _follower.anim.SetFloat(Globals.ANIM_PARAMETER_MOVE, move ? 1 : 0);
        }
        
        private void Rotation(float deltaTime)
        {
            var patrolDir = _follower.Agent.steeringTarget - _transform.position;
            // A zero vector cannot give a look rotation, so the current facing is kept when
            // already at the steering point.
            if (patrolDir == Vector3.zero) patrolDir = _transform.forward;
            var targetRotation = Quaternion.LookRotation(patrolDir);

            _transform.rotation = Quaternion.Slerp(_transform.rotation, targetRotation, rotateSpeed * deltaTime);
        }
    }
}
