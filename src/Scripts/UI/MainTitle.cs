/*
 * Title screen. On Start it reads the saved level index, loads that level's scene additively
 * behind the title and shows the five-level progress bar. Once the scene has loaded, it turns off
 * the title camera and reveals btnStartGame. TabToStart then unloads MainTitle and starts the game
 * through GameManager.
 */
using Lab5Games;
using Lab5Games.Task;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EvnoLor.UI
{
    public class MainTitle : MonoBehaviour
    {
        public Camera mCamera;
        public LevelReferences levels;
        public LevelProgress levelProgress;




        public void TabToStart()
        {
            SceneManager.UnloadSceneAsync("MainTitle");
            Singleton<GameManager>.Instance.StartGame();
            GameManager.CanAutoStartGame = true;
        }
        
        
        private void LoadLevel()
        {
            // get level progress
            int level = PlayerPrefs.GetInt(Globals.PLAYERPREFS_LEVEL, 0);
            GameManager.CurrentLevelId = level;
            GameManager.CanAutoStartGame = false;
            var levelData = levels.GetLevelById(level);
            UTask.CreateTask(LoadLevelTask(levelData));

            // Integer division groups levels in blocks of five. Level 7 gives start 5 and end 9,
            // passed one-based as Setup(8, 6, 10).
            int start = level / 5 * 5;
            int end = start + 4;
            levelProgress.Setup(level+1, start+1, end+1);
        }
        
        
        private System.Collections.IEnumerator LoadLevelTask(LevelReferences.Level level)
        {
            var op = SceneManager.LoadSceneAsync(level.SceneBuildIndex, LoadSceneMode.Additive);
            while (op.isDone == false)
            {
                yield return Yielders.EndOfFrame;
            }

            yield return Yielders.EndOfFrame;
            mCamera.gameObject.SetActive(false);
            // The button is looked up by child name, so a child named exactly btnStartGame must
            // exist.
            transform.Find("btnStartGame").gameObject.SetActive(true);
        }


        private void Start()
        {
            LoadLevel();
        }
    }
}
