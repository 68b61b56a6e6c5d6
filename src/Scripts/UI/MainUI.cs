/*
 * In-game HUD. It pauses and resumes through Time.timeScale, returns to the MainTitle scene, shows
 * the saved coin total and opens the FailMenu child.
 */
using EvnoLor;
using Lab5Games;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EvnoLor.UI
{
    public class MainUI : MonoBehaviour
    {
        public TextMeshProUGUI coinCounter;
        public TextMeshProUGUI gameLevel;
        

        public void PauseGame()
        {
            Time.timeScale = 0f;
        }


        public void UnPauseGame()
        {
            Time.timeScale = 1f;
        }


        public void BackToMainTitle()
        {
            // timeScale is global and survives scene loads, so it is reset first. Otherwise a
            // paused scale of 0 would carry into the title.
            UnPauseGame();
            SceneManager.LoadScene("MainTitle");
        }


        public void SetCoinCounter(int number)
        {
            coinCounter.SetText(number.ToString());
        }


        public void ShowFailMenu()
        {
            // Transform.Find returns null for a missing child, which makes .gameObject throw.
            GameObject failMenu = transform.Find("FailMenu").gameObject;
            failMenu.SetActive(true);
        }
        
        
        private void Start()
        {
            int playerCoins = PlayerPrefs.GetInt(Globals.PLAYERPREFS_COIN, 0);
            SetCoinCounter(playerCoins);
        }
    }
}
