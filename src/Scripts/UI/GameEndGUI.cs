/*
 * Holds inspector references for the end-of-game panel's level text, coin text, next button and
 * no-ads image.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace EvnoLor.UI
{
    public class GameEndGUI : MonoBehaviour
    {
        public TextMeshProUGUI txtLevel;
        public TextMeshProUGUI txtCoin;
        public Button btnNext;
        public Image imgNoAds;
    }
}
