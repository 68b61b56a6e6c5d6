/*
 * Level exit: entering it disables the collider so completion is reported only once, tells
 * GameManager the game is completed, then fires onEnter.
 */
using Lab5Games;
using Lab5Games.Task;
using UnityEngine;

namespace EvnoLor
{
	public class ExitSensor : SimpleTriggerSensor
	{
		protected override void OnTriggerEnter(Collider other)
		{
			ToggleCollider(false);
			Singleton<GameManager>.Instance.GameCompleted();
			base.OnTriggerEnter(other);
		}
	}
}
