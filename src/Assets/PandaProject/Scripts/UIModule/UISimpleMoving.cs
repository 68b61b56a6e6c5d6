/*
 * Moves a UI element from its starting local position to the on-screen spot of a world point over
 * moveDuration seconds, after waiting delayTime. Awake records the start position and the parent
 * canvas. StartMoving snaps back to the start, runs MoveTask through UTask, and ignores further
 * calls until the task's completion callback clears _running.
 */
using Lab5Games.Task;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvnoLor.UI
{
    public class UISimpleMoving : MonoBehaviour
    {
        /// <summary>
        /// 移动耗时
        /// </summary>
        public float moveDuration = 1f;

        /// <summary>
        /// 目标世界坐标
        /// </summary>
        public Vector3 targetWorldPos;

        /// <summary>
        /// 延迟时间（s）
        /// </summary>
        public float delayTime;

        private RectTransform _rect;

        /// <summary>
        /// 初始本地坐标
        /// </summary>
        private Vector2 _startPos;

        private Canvas _canvas;

        private RectTransform _canvasRect;

        private bool _running;

        public BetterEvent onMove;

        /// <summary>
        /// 复原初始状态
        /// </summary>
        public void Restore()
        {
            _rect.localPosition = _startPos;
        }

        /// <summary>
        /// 开始发出一次移动
        /// </summary>
        public void StartMoving()
        {
            if (!_running)
            {
                _running = true;
                Restore();
                UTask.CreateTask(MoveTask(moveDuration), _ => { _running = false; });
                // onMove fires when the move begins, not when it ends.
                onMove.Invoke();
            }
        }

        private IEnumerator MoveTask(float duration)
        {
            //等待一定时间
            yield return Yielders.GetWaitTimes(delayTime);

            float t = duration;

            while (t > 0f)
            {
                t -= Time.deltaTime;
                // The target is projected again on every frame, so the move follows both camera
                // and target motion.
                var worldTargetScreenPos = Camera.main.WorldToScreenPoint(targetWorldPos);
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvasRect, worldTargetScreenPos,
                    _canvas.worldCamera, out var anchorTargetPos))
                {
                    // Lerp runs from target to start with weight t / moveDuration, so the element
                    // nears the target as t falls. With moveDuration 1, t = 0.75 is a quarter of
                    // the way, and the last frame's t <= 0 puts it on the target. A frame where
                    // the conversion fails leaves the position unchanged.
                    transform.localPosition = Vector3.Lerp(anchorTargetPos, _startPos, Mathf.Clamp01(t / moveDuration));
                }

                yield return Yielders.EndOfFrame;
            }
        }

        private void Awake()
        {
            _rect = transform as RectTransform;
            _startPos = _rect.localPosition;
            _canvas = GetComponentInParent<Canvas>();
            _canvasRect = _canvas.transform as RectTransform;
        }

    }
}
