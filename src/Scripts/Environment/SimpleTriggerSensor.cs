/*
 * Trigger base class that fires the onEnter and onExit events and lets subclasses switch their own
 * collider. _collider is cached in Awake, so ToggleCollider works only after Awake has run.
 */
using Lab5Games;
using UnityEngine;

namespace EvnoLor
{
	[RequireComponent(typeof(Collider))]
	public class SimpleTriggerSensor : MonoBehaviour
	{
		public BetterEvent onEnter;
		public BetterEvent onExit;

		
		private Collider _collider;

		
		public void ToggleCollider(bool isOn)
		{
			_collider.enabled = isOn;
		}
		
		
		protected virtual void OnTriggerEnter(Collider other)
		{
			onEnter.Invoke();
		}


		protected virtual void OnTriggerExit(Collider other)
		{
			onExit.Invoke();
		}
		

		private void Awake()
		{
			_collider = GetComponent<Collider>();
		}
	}
}
