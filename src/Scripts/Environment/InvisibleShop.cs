/*
 * Shop that grants an InvisibleAbility lasting duration seconds, with the given material and the
 * shop's playableAsset, to the AbilitySystem above the entering collider.
 */
using EvnoLor.Player.Abilities;
using UnityEngine;

namespace EvnoLor
{
	public class InvisibleShop : EnvShopSensor
	{
		public float duration = 5.0f;
		public Material material;
		
		
		public override void Ability(Collider other)
		{
			AbilitySystem abilitySystem = other.GetComponentInParent<AbilitySystem>();
			
			abilitySystem.AddAbility(new InvisibleAbility(duration, material, playableAsset));
		}
	}
}
