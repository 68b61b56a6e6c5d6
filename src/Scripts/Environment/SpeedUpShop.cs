/*
 * Shop that grants a SpeedUpAbility for duration seconds, with the shop's playableAsset, to the
 * AbilitySystem above the entering collider.
 */
using EvnoLor.Player.Abilities;
using UnityEngine;
using UnityEngine.Playables;

namespace EvnoLor
{
	public class SpeedUpShop : EnvShopSensor
	{
		public float duration = 5.0f;

		
		public override void Ability(Collider target)
		{
			var abilitySystem = target.GetComponentInParent<AbilitySystem>();
			
			abilitySystem.AddAbility(new SpeedUpAbility(duration, playableAsset));
		}
	}
}
