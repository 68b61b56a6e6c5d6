/*
 * Instantiates prefabs relative to this object's position and rotation, optionally after a delay.
 * Every overload ends in the one that applies the offsets.
 */
using Lab5Games.Task;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvnoLor
{
    public class SpawnPrefab : MonoBehaviour
    {
        #region Public Methods
        /// <summary>
        /// 生成指定物件到指定位置偏移
        /// </summary>
        public void Spawn(GameObject prefab, Vector3 positionOffset)
        {
            Spawn(prefab, positionOffset, Vector3.zero);
        }

        /// <summary>
        /// 生成指定物件到指定位置偏移與旋轉
        /// </summary>
        public void Spawn(GameObject prefab, Vector3 positionOffset, Vector3 rotationOffset)
        {
            // The rotation offset is added to this object's current Euler angles; facing 90 on Y
            // plus an offset of 90 on Y spawns the prefab facing 180.
            Instantiate(prefab, transform.position + positionOffset, Quaternion.Euler(transform.eulerAngles + rotationOffset));
        }

        /// <summary>
        /// 生成指定物件到指定位置偏移與旋轉 (延遲一段時間在生成)
        /// </summary>
        public void Spawn(GameObject prefab, Vector3 positionOffset, Vector3 rotationOffset, float delayTime)
        {
            // A zero or negative delay spawns immediately. Otherwise a coroutine waits delayTime
            // and then spawns, using the transform's position at that later moment.
            if (delayTime > 0)
            {
                const bool SELF_RECYCLE_AFTER_COMPLETE = true;
                UTask.CreateTask(SpawnTask(prefab, positionOffset, rotationOffset, delayTime), null, SELF_RECYCLE_AFTER_COMPLETE);
            }
            else
            {
                this.Spawn(prefab, positionOffset, rotationOffset);
            }
        }

        private IEnumerator SpawnTask(GameObject prefab, Vector3 positionOffset, Vector3 rotationOffset, float delayTime)
        {
            yield return Yielders.GetWaitTimes(delayTime);

            this.Spawn(prefab, positionOffset, rotationOffset);
        }
        #endregion
    }
}
