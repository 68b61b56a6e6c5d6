/*
 * One segment of the end-game stack: it spawns elements upward from its spawn point and shows its
 * reward when looted.
 */
using UnityEngine;
using TMPro;

namespace EvnoLor.GameEnd
{
    public class Trunk : MonoBehaviour
    {
        public Transform trunkLinkedPoint;

        public Transform elementSpawnedPoint;

        public Transform cameraPivot;

        public TextMeshPro textMesh;

        public LootController lootController;

        /// <summary>
        /// Element count in current trunk
        /// </summary>
        public int ElementCount => _elementCount; 

        public ElementController pfbElement;

        /// <summary>
        /// 生成高度做偏置
        /// </summary>
        public float elementHeight = 3f;

        public ElementController CreateElement()
        {
            Vector3 pos = elementSpawnedPoint.position;
            // The count is read before it is increased, so the first element sits at the spawn
            // point, and with elementHeight 3 the third sits 6 units higher. Elements are parented
            // to the spawn point and turned 180° about Y.
            pos.y += _elementCount * elementHeight;
            var obj = Instantiate(pfbElement, pos, Quaternion.Euler(0f, 180f, 0f), elementSpawnedPoint);
            ++_elementCount;

            return obj;
        }

        public void Loot(int rewards)
        {
            lootController.gameObject.SetActive(true);
            lootController.textMesh.SetText(rewards.ToString());
            lootController.playableDirector.Play();
        }


        private int _elementCount;
    }
}
