/*
 * Guard behavior: the enemy stands in place and sweeps back and forth about the Y axis while its
 * field-of-view object looks for the target. Rotation alternates between the starting rotation and
 * that rotation plus rotateAngle. A pause of idleTime at each end is scheduled through UTimer and
 * ended by KeepRotation. Member agents stay off, the move animation parameter shows whether it is
 * turning, and onTargetInSight fires on every frame the target is seen.
 */
using EvnoLor.Player.Events;
using Lab5Games;
using Lab5Games.Task;
using UnityEngine;
using UnityEngine.AI;

namespace EvnoLor.Behaviors
{
    public class EnemyGuard : IEnemyBehavior
    {
        public override string Id => "Guard";

        /// <summary>
        /// 以Y轴旋转的最大角度
        /// </summary>
        public float rotateAngle = 30f;

        /// <summary>
        /// 旋转完成所需的时间
        /// </summary>
        public float rotateTime = 1f;

        /// <summary>
        /// 每段旋转之间的停顿时间（s）
        /// </summary>
        public float idleTime = 1f;

        /// <summary>
        /// 视野
        /// </summary>
        public EnemyFOV FOV;

        public BetterEvent onTargetInSight;

        private bool _rotForward = true;

        //gen
        private bool _idleWaiting;

        //gen
        private float _rotTimer;

        private Quaternion _from;

        private Quaternion _to;

        

        public override void OnStart(BehaviorSystem system)
        {
            base.OnStart(system);

            _idleWaiting = false;
            // With a zero angle or time the guard starts idle, and because only the rotation
            // branch schedules KeepRotation, it never turns; the sight check still runs.
            if (rotateAngle == 0f || rotateTime == 0f)
            {
                _idleWaiting = true;
            }
            _rotForward = true;
            _rotTimer = 0f;

            _enemyGroup.ForEach(x =>
            {
                x.Agent.enabled = false;
            });

            _from = _transform.rotation;
            // The sweep goes one way only: from the rotation at start to rotateAngle degrees
            // further, not plus and minus rotateAngle.
            _to = Quaternion.Euler(_transform.eulerAngles + new Vector3(0f, rotateAngle, 0f));

            FOV.gameObject.SetActive(true);

        }

        public override void OnEnd(BehaviorSystem system)
        {
            FOV.gameObject.SetActive(false);
        }

        public override void OnUpdate(BehaviorSystem system, float deltaTime)
        {
            if (!_idleWaiting)
            {
                if (_rotForward)
                {
                    _rotTimer += deltaTime;
                }
                else
                {
                    _rotTimer -= deltaTime;
                }

                // Clamp01 makes an overshoot land exactly on 0 or 1, which the end test below
                // relies on; rotateTime 1 with the timer at 1.02 gives t = 1.
                float t = Mathf.Clamp01(_rotTimer / rotateTime);


                _transform.rotation = Quaternion.Slerp(_from, _to, t);

                if (t == 1f || t == 0f)
                {
                    _idleWaiting = true;
                    if (idleTime > 0f)
                    {
                        UTimer.CreateTask(KeepRotation, idleTime);
                    }
                    else
                    {
                        KeepRotation(null);
                    }
                }
            }

            HandleAnimations();

            if (FOV.IsTargetInSight())
            {
                onTargetInSight.Invoke();
            }
        }

        private void KeepRotation(UTimer uTimer)
        {
            _idleWaiting = false;
            _rotForward = !_rotForward;
            // Restarting the timer at the end it just reached makes the next frame move away from
            // that end, so the end test does not fire again at once. Forward starts at 0 and
            // grows, and backward starts at rotateTime and shrinks. With rotateAngle 30,
            // rotateTime 1 and idleTime 1, the guard turns to +30° over 1 s, waits 1 s, turns back
            // over 1 s, waits, and repeats.
            _rotTimer = _rotForward ? 0f : rotateTime;
        }

        private void HandleAnimations()
        {
            // Move is 1 while sweeping and 0 during the pauses.
            _enemyGroup.ForEach(x =>
            {
                //依据当前move bool值判定动画
                x.anim.SetFloat(Globals.ANIM_PARAMETER_MOVE, _idleWaiting ? 0f : 1f);
            });
        }
    }
}
