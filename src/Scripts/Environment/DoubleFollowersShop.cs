/*
 * Shop sensor that grants an IncreaseFollowersAbility sized from the follower count the player
 * already has.
 */
using EvnoLor.Player.Abilities;
using UnityEngine;


namespace EvnoLor
{
	public class DoubleFollowersShop : EnvShopSensor
	{	
		public FollowerController prefab;
		
		
		public override void Ability(Collider target)
		{
			var player = target.GetComponentInParent<PlayerController>();
			var abilitySystem = target.GetComponentInParent<AbilitySystem>();

			// The count is one more than the current followers: with 3 followers this passes 4,
			// and with none it passes 1.
			int num = player.FollowerCount + 1;
			abilitySystem.AddAbility(new IncreaseFollowersAbility(num, prefab, playableAsset));
		}

	}
}
