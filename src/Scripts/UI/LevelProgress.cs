/*
 * Places a character marker along a milestone bar and labels the bar's ends with floor numbers
 * suffixed with F.
 */
using Lab5Games;
using TMPro;
using UnityEngine;

namespace EvnoLor.UI
{
	public class LevelProgress : MonoBehaviour
	{
		public RectTransform milestone;
		public RectTransform character;
		public TextMeshProUGUI startLevel;
		public TextMeshProUGUI endLevel;


		public void Setup(int current, int start, int end)
		{
			float width = milestone.rect.width;
			// Dividing by 4 spans a five-level block: current 8 with start 6 gives 0.5, placing
			// the marker at half the bar width. end is used only for its label.
			float progress = (current - start) / 4f;
			DebugEx.Log(ELogType.Debug, $"current= {current}, start= {start}, end= {end}, progress= {progress}.");
			
			Vector2 anchoredPosition = character.anchoredPosition;
			anchoredPosition.x = progress * width;
			character.anchoredPosition = anchoredPosition;

			startLevel.text = start.ToString() + "F";
			endLevel.text = end.ToString() + "F";
		}
	}
}
