/*
 * Keeps a hint over this object. Show creates a SimpleHint on UIManager's hintDisplayer canvas and
 * sets showing, and Update positions it or hides it. OnDisable destroys the hint but leaves
 * showing set, so OnEnable rebuilds it for a display that was showing.
 */
using Lab5Games;
using UnityEngine;

namespace EvnoLor.UI
{
	public class HintDisplay : MonoBehaviour
	{
		public Vector2 offset;
		public SimpleHint pfbHint;
		public bool showing;


		private SimpleHint _hintObj;


		public void Show()
		{
			if (_hintObj==null)
			{
				Canvas canvas = Singleton<UIManager>.Instance.hintDisplayer;
				if (canvas)
				{
					_hintObj = Instantiate(pfbHint, canvas.transform);
				}
				else
				{
					DebugEx.Log(ELogType.Warn, "HintDisplay: You need assign a HintDisplayer of UIManager first.");
				}
			}

			showing = true;
		}


		public void Hide()
		{
			showing = false;
		}
		
		
		public void UpdateHintPosition()
		{
			if (_hintObj)
			{
				if (showing)
				{
					if (_hintObj.UpdatePosition(transform.position, offset))
					{
						_hintObj.gameObject.SetActive(true);
						return;
					}
				}
				
				// Reached when hidden, or when the position can't be mapped onto the canvas.
				_hintObj.gameObject.SetActive(false);
			}
		}


		private void Update()
		{
			UpdateHintPosition();
		}


		private void OnEnable()
		{
			if (showing)
			{
				Show();
			}
		}
		

		private void OnDisable()
		{
			if (_hintObj!=null)
			{
				Destroy(_hintObj.gameObject);
			}

			_hintObj = null;
		}
	}
}
