/*
 * Shop that grants an IncreaseFollowersAbility with a fixed numOfSpawned, the follower prefab and
 * the shop's playableAsset, through the AbilitySystem above the entering collider.
 */
using EvnoLor.Player.Abilities;
using UnityEngine;

namespace EvnoLor
{
	public class IncreaseFollowersShop : EnvShopSensor
	{	
		public int numOfSpawned = 1;
		public FollowerController prefab;
		
		public override void Ability(Collider target)
		{
			AbilitySystem abilitySystem = target.GetComponentInParent<AbilitySystem>();
			abilitySystem.AddAbility(new IncreaseFollowersAbility(numOfSpawned, prefab, playableAsset));
		}
	}
}
