/*
 * Holds a spawned element's timeline and 3D text for GameEndManager to play and fill in.
 */
using UnityEngine;
using UnityEngine.Playables;
using TMPro;

namespace EvnoLor.GameEnd
{
    public class ElementController : MonoBehaviour
    {
        public PlayableDirector playableDirector;

        public TextMeshPro textMesh;
    }
}
