using UnityEngine;
using UnityEngine.Playables;

namespace EvnoLor
{
    public class EnvMechanismTarget : MonoBehaviour
    {
        public PlayableDirector playableDirector;
        
        
        /// <summary>
        /// Called by EnvMechanismSensor after the thrown key arrives.
        /// </summary>
        public void Trigger()
        {
            playableDirector.Play();
        }
    }
}
