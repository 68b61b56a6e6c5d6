/*
 * Keeps a level flag over this object. The flag is created on demand on UIManager's levelDisplayer
 * canvas. SetLevel creates the flag and sets its text, while Show and Hide only toggle _showing.
 * Update activates the flag only while showing and while the position maps onto the canvas.
 * Disabling destroys the flag, so the next SetLevel makes a new one.
 */
using Lab5Games;
using UnityEngine;


namespace EvnoLor.UI
{
	public class CharacterLevelDisplay : MonoBehaviour
	{
		public Vector2 offset;
		public CharacterLevelFlag pfbLevelFlag;
		
		
		private bool _showing;
		private CharacterLevelFlag _flagObj;

		
		public void Show()
		{
			_showing = true;
		}

		
		public void Hide()
		{
			_showing = false;
		}
		
		
		public void SetLevel(int level, bool animate = true)
		{
			// The flag is created here, not in Show, so Show alone never creates one. Without a
			// levelDisplayer canvas a warning is logged and the level is dropped.
			if (_flagObj==null)
			{
				Canvas canvas = Singleton<UIManager>.Instance.levelDisplayer;
				if (canvas)
				{
					_flagObj = Instantiate(pfbLevelFlag, canvas.transform);
				}
				else
				{
					DebugEx.Log(ELogType.Warn, "CharacterLevelDisplay: You need assign a LevelDisplayer of UIManager first.");
				}
			}
			
			if (_flagObj!=null)
			{
				_flagObj.SetLevel(level, animate);
			}
		}
		
		
		private void UpdateLevelPosition()
		{
			if (_flagObj)
			{
				if (_showing)
				{
					if (_flagObj.UpdatePosition(transform.position, offset))
					{
						_flagObj.gameObject.SetActive(true);
						return;
					}
				}
				
				// Reached when hidden, or when the world position can't be mapped onto the canvas.
				_flagObj.gameObject.SetActive(false);
			}
		}
		
		
		private void Update()
		{
			UpdateLevelPosition();
		}


		private void OnDisable()
		{
			if (_flagObj!=null)
			{
				Destroy(_flagObj.gameObject);
			}

			_flagObj = null;
		}
	}
}
