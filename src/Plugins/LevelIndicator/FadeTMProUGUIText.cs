/*
 * Fades a TextMeshProUGUI's color from startColor to endColor over fadeDuration seconds, and runs
 * only one fade at a time. Fade resets the color and starts the FadeTask coroutine through UTask.
 * The task's completion callback clears _running, so calls made while a fade runs are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using Lab5Games.Task;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace EvnoLor.UI
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class FadeTMProUGUIText : MonoBehaviour
    {
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public float fadeDuration = 1f;

        private TextMeshProUGUI _text;
        private bool _running;

        public UnityEvent onFade;

        /// <summary>
        /// Caches the TextMeshProUGUI on first access. RequireComponent makes sure one is present
        /// on this GameObject.
        /// </summary>
        private TextMeshProUGUI target
        {
            get
            {
                if (_text == null)
                {
                    _text = GetComponent<TextMeshProUGUI>();
                }

                return _text;
            }
        }

        public void Restore()
        {
            target.color = startColor;
        }

        public void Fade()
        {
            if (!_running)
            {
                _running = true;
                Restore();
                UTask.CreateTask(FadeTask(fadeDuration), x => { _running = false; });
                // onFade fires when the fade starts, not when it ends.
                onFade?.Invoke();
            }
        }


        private IEnumerator FadeTask(float duration)
        {
            float t = duration;
            while (t > 0)
            {
                t -= Time.deltaTime;
                // t counts down from duration, so the factor t/duration falls from 1 to 0 and the
                // color moves from startColor toward endColor. For duration 1 and t 0.25 it is 75%
                // of the way to endColor. Clamp01 holds the last step, where t goes below zero, at
                // exactly endColor. With a duration of 0 or less the loop never runs and the color
                // stays at startColor.
                Color color = Color.Lerp(endColor, startColor, Mathf.Clamp01(t / duration));
                target.color = color;
                yield return Yielders.EndOfFrame;
            }
        }
    }
}
