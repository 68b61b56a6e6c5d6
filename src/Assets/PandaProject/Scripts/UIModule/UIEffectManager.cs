/*
 * Plays the coin-change feedback on its canvas: it sets and restarts the animated coin text and
 * sends each UISimpleMoving icon toward a world position.
 */
using EvnoLor.Player.Events;
using UnityEngine;
using UnityEngine.Events;

namespace EvnoLor.UI
{
    [RequireComponent(typeof(Canvas))]
    public class UIEffectManager : MonoBehaviour
    {
        private Canvas _canvas;
        private RectTransform _rectCanvas;

        public FadeTMProUGUIText coinTextChanging;

        public UISimpleMoving[] coinPosChanging;

        /// <summary>
        /// 播放金币改变后的特效
        /// </summary>
        public void PlayCoinsChangingEffects(string text, Vector3 coinDestination)
        {
            coinTextChanging.GetComponent<TMPro.TextMeshProUGUI>().SetText(text);
            coinTextChanging.GetComponent<DG.Tweening.DOTweenAnimation>().DORestart();
            foreach (var item in coinPosChanging)
            {
                // Each icon reads its destination on every frame of its move, so an icon that is
                // already moving ignores StartMoving but is still sent to the new target.
                item.targetWorldPos = coinDestination;
                item.StartMoving();
            }
        }

        private void Awake()
        {
            _canvas = GetComponent<Canvas>();
            _rectCanvas = _canvas.transform as RectTransform;
        }
    }
}
