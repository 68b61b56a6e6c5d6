/*
 * Victory behavior: on start every group member plays its victory trigger and turns, on the
 * horizontal plane only, to face the main camera; it does nothing per frame or on end.
 */
using EvnoLor.Player.Events;
using UnityEngine;
using UnityEngine.AI;

namespace EvnoLor.Behaviors
{
    /// <summary>
    /// 敌人的胜利状态，与玩家进行了战斗并且战胜了玩家
    /// </summary>
    public class EnemyVictory : IEnemyBehavior
    {
        public override string Id => "Victory";

        public override void OnStart(BehaviorSystem system)
        {
            base.OnStart(system);

            Vector3 camPosition = Camera.main.transform.position;

            _enemyGroup.ForEach(x =>
            {
                //play victory animation
                x.anim.SetTrigger(Globals.ANIM_PARAMETER_VICTORY);

                Vector3 dir = (camPosition - x.transform.position).normalized;
                // Flattening after normalizing leaves a shorter vector, which LookRotation still
                // accepts. If the camera is straight above a member the result is zero, and that
                // member keeps its current facing.
                dir.y = 0f;
                if (dir == Vector3.zero)
                {
                    dir = x.transform.forward;
                }
                x.transform.rotation = Quaternion.LookRotation(dir);
            });
        }

        public override void OnEnd(BehaviorSystem system)
        {
           
        }

        public override void OnUpdate(BehaviorSystem system, float deltaTime)
        {
            
        }
    }
}
