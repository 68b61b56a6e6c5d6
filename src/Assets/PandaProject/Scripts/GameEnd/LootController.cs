/*
 * Holds a trunk's reward timeline and 3D text, which Trunk.Loot fills in and plays.
 */
using UnityEngine;
using UnityEngine.Playables;
using TMPro;

namespace EvnoLor.GameEnd
{
    public class LootController : MonoBehaviour
    {
        public PlayableDirector playableDirector;

        public TextMeshPro textMesh;
    }
}
