/*
 * Hint element that follows a world position. UpdatePosition turns that position into a screen
 * point through Camera.main, then into the local space of the canvas found in Awake, and places
 * the hint there plus offset.
 */
using UnityEngine;

namespace EvnoLor.UI
{
    public class SimpleHint : MonoBehaviour
    {
        private Canvas _canvas;
        private RectTransform _rectCanvas;

        
        public bool UpdatePosition(Vector3 worldPosition, Vector2 offset)
        {
            Vector2 screenPosition = Camera.main.WorldToScreenPoint(worldPosition);
            // Returns false when the point can't be mapped onto the canvas, and HintDisplay then
            // hides the hint.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectCanvas, screenPosition, _canvas.worldCamera, out Vector2 pos))
            {
                transform.localPosition = pos + offset;
                return true;
            }

            return false;
        }
        
        
        private void Awake()
        {
            _canvas = GetComponentInParent<Canvas>();
            _rectCanvas = _canvas.transform as RectTransform;
        }
    }
}
