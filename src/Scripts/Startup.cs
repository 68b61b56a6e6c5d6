/*
 * Applies global app settings once per launch through a static runtime-initialize hook. It also
 * offers LoadMainTitle, which InitMelravan's init callback uses to open the MainTitle scene in
 * Single mode, closing the scenes already open.
 */
using Lab5Games.Task;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EvnoLor
{
    public class Startup : MonoBehaviour
    {
        /// <summary>
        /// With no load type given, Unity runs this static method once after the first scene loads,
        /// without needing a Startup instance.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        private static void InitGame()
        {
            // This is the first method be called after game starting.
            Application.runInBackground = true;
            Application.targetFrameRate = 60;
        }


        public void LoadMainTitle()
        {
            SceneManager.LoadScene("MainTitle");
        }
        

        private void Start()
        {
        }
        
    }
}
