/*
 * Base class for trigger shops that grant an ability once paid. A coin shop deducts coinsRequired
 * from GameManager's total and calls Ability straight away. An ad shop shows a rewarded ad and
 * grants the ability in the close callback when the ad reports success. Subclasses supply Ability,
 * which receives the entering collider. After a grant the collider is disabled, so each shop pays
 * out once.
 */
using System;
using EvnoLor.UI;
using Lab5Games;
using UnityEngine;
using UnityEngine.Playables;


namespace EvnoLor
{
	public abstract class EnvShopSensor : SimpleTriggerSensor
	{
		public PlayableAsset playableAsset;
		public Transform shopMaster;
	
		public bool adsShop;
		public int coinsRequired;
		
		/// <summary>
		/// Holds the entering collider between showing the ad and OnVideoClose, because the ad
		/// result arrives later.
		/// </summary>
		private Collider _target;

		
		
		public BetterEvent onSuccess;
		public BetterEvent onFailed;


		
		public abstract void Ability(Collider other);

		
		/// <summary>
		/// A negative price always fails, and a zero price always succeeds without touching coins.
		/// Otherwise the coins are deducted, and the counter and a floating effect are updated. For
		/// example, 50 coins and a price of 30 leave 20 and show "-30" at shopMaster.
		/// </summary>
		private bool CheckPlayerCoinsEnough()
		{
			if (coinsRequired < 0)
			{
				return false;
			}

			if (coinsRequired == 0)
			{
				return true;
			}
			
			if (Singleton<GameManager>.Instance.PlayerCoins >= coinsRequired)
			{
				int value = Singleton<GameManager>.Instance.PlayerCoins - coinsRequired;
				Singleton<GameManager>.Instance.PlayerCoins = value;
				
				Singleton<UIManager>.Instance.mainUI.SetCoinCounter(value);
				Singleton<UIManager>.Instance.uiEffects.PlayCoinsChangingEffects(
					Convert.ToString(-coinsRequired), shopMaster.position);
				return true;
			}

			return false;
		}
		
		
		protected override void OnTriggerEnter(Collider other)
		{
			if (adsShop)
			{
				_target = other;
				Singleton<MelravanAdsManager>.Instance.rewardedAd.Show(OnVideoClose, OnVideoQuit, OnVideoShow, OnVideoFail);
			}
			else
			{
				if (CheckPlayerCoinsEnough())
				{
					ToggleCollider(false);
					Ability(other);
					onSuccess.Invoke();
				}
				else
				{
					onFailed.Invoke();
				}
			}
			
			
			base.OnTriggerEnter(other);
		}
		

		private void OnVideoShow()
		{
			// Freezes game time and player input while the ad plays. OnVideoClose and OnVideoFail
			// restore both.
			Time.timeScale = 0f;
			Singleton<GameManager>.Instance.player.ToggleInput(false);
		}
		
		
		private void OnVideoClose(bool success)
		{
			Time.timeScale = 1f;
			Singleton<GameManager>.Instance.player.ToggleInput(true);
			// When success is false, time and input are restored but neither onSuccess nor
			// onFailed fires.
			if (success)
			{
				Singleton<MelravanAdsManager>.Instance.FillFullscreenAdCount();
				ToggleCollider(false);
				Ability(_target);
				onSuccess.Invoke();
			}
		}


		private void OnVideoQuit()
		{
			// Quitting reopens the same ad with the same callbacks instead of granting the ability
			// or reporting failure.
			Singleton<MelravanAdsManager>.Instance.rewardedAd.Show(OnVideoClose, OnVideoQuit, OnVideoShow, OnVideoFail);
		}


		private void OnVideoFail()
		{
			Time.timeScale = 1f;
			Singleton<GameManager>.Instance.player.ToggleInput(true);
			onFailed.Invoke();
		}
	}
}
