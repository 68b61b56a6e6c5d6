/*
 * Screen-space label that shows a level number and follows a world position. Awake caches the
 * parent canvas, so the flag must be instantiated under one.
 */
using DG.Tweening;
using Lab5Games;
using UnityEngine;
using UnityEngine.UI;

namespace EvnoLor.UI
{
	public class CharacterLevelFlag : MonoBehaviour
	{
		public Text txtLevel;
		public DOTweenAnimation txtTween;
		

		private Canvas _canvas;
		private RectTransform _rectCanvas;
		


		public void SetLevel(int level, bool withAnimation)
		{
			txtLevel.text = System.Convert.ToString(level);
			// The tween restarts only when asked for and assigned. With withAnimation false, only
			// the text changes.
			if (withAnimation && txtTween!=null)
			{
				txtTween.DORestart();
			}
		}

		
		
		
		public bool UpdatePosition(Vector3 worldPosition, Vector2 offset)
		{
			Vector2 screenPosition = Camera.main.WorldToScreenPoint(worldPosition);
			// Projects through Camera.main into the canvas's local space, using the canvas's
			// worldCamera. It returns false when the point can't be mapped, and the caller then
			// hides the flag.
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
