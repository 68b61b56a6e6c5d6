/*
 * Key that hands itself to the player who touches it. Pick disables the collider and blocks
 * further pickups. The block lifts on the next trigger exit, and Down turns the collider back on.
 */
using Lab5Games;
using UnityEngine;

namespace EvnoLor
{
	public class EnvMechanismKey : SimpleTriggerSensor
	{
		private bool _canPick = true;

		public void Pick()
		{
			_canPick = false;
			
			ToggleCollider(false);
		}
		
		
		public void Down()
		{
			ToggleCollider(true);
		}
		
		
		protected override void OnTriggerEnter(Collider other)
		{
			if (_canPick)
			{
				PlayerController player = other.GetComponentInParent<PlayerController>();
				player.Pickup(this);
				// onEnter fires only for entries that were allowed to pick the key up.
				base.OnTriggerEnter(other);
			}
		}

		
		
		protected override void OnTriggerExit(Collider other)
		{
			_canPick = true;
			base.OnTriggerExit(other);
		}
	}
}
