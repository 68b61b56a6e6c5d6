/*
 * Lock-style trigger. A player who enters holding the matching key in their PickupSystem fires
 * onSuccess and is turned toward target. The key is then thrown to target, this sensor disables
 * itself, and target is triggered once the throw and the flight are over. Any other entry fires
 * onFailed. player and pickupSystem are cached from the latest collider, and CheckKey and
 * RotatePlayer read them, so they must be set first.
 */
using Lab5Games;
using Lab5Games.Task;
using UnityEngine;

namespace EvnoLor
{
	public class EnvMechanismSensor : SimpleTriggerSensor
	{
		public EnvMechanismKey key;
		public EnvMechanismTarget target;

		private PlayerController player;
		private PickupSystem pickupSystem;
		
		public BetterEvent onSuccess;
		public BetterEvent onFailed;

		public float keyMoveDuration = 1f;
		
		
		
		
		
		private bool CheckKey()
		{
			if (pickupSystem.key == null)
			{
				return false;
			}

			// Compares the held key against this lock's assigned key object, so only that exact
			// key opens it.
			return key == pickupSystem.key;
		}

		private void RotatePlayer()
		{
			Vector3 direction = target.transform.position - player.transform.position;
			// Zeroing y keeps the turn to yaw only, so the player does not tilt when target sits
			// higher or lower.
			direction.y = 0;
			player.transform.rotation = Quaternion.LookRotation(direction);
		}

		
		protected override void OnTriggerEnter(Collider other)
		{
			player = other.GetComponentInParent<PlayerController>();
			pickupSystem = other.GetComponentInParent<PickupSystem>();
			if (CheckKey())
			{
				onSuccess.Invoke();
				RotatePlayer();
				pickupSystem.ThrowKey(target.transform.position, keyMoveDuration);
				ToggleCollider(false);
				// The delay covers the throw animation plus the key's flight: for example,
				// throwAnimTime 0.5 plus keyMoveDuration 1 plays target after 1.5 seconds.
				UTimer.CreateTask(x=>
				{
					target.Trigger();
					
				}, pickupSystem.throwAnimTime + keyMoveDuration);
			}
			else
			{
				onFailed.Invoke();
				
				DebugEx.Log(ELogType.Debug, "key failed");
			}
			base.OnTriggerEnter(other);
		}
	}
}
