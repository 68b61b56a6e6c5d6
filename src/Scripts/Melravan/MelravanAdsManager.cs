using ByteDance.Union;
using Lab5Games;
using UnityEngine;

namespace EvnoLor
{
    /// <summary>
    /// The game's ad units, kept across scenes, and the count of fullscreen ads that decides when the next one is due.
    /// </summary>
    public class MelravanAdsManager : Singleton<MelravanAdsManager>
    {
        /// <summary>
        /// Levels finished without a fullscreen ad before the next one is shown (1: every other level).
        /// </summary>
        [SerializeField]
        private int _fullscreenAdLimit = 1;

        public LGRewardedVideoAd rewardedAd;

        public LGFullScreenVideoAd fullscreenAd;

        private int _fullscreenAdCount;

        public void Init()
        {
            DontDestroyOnLoad(gameObject);
            rewardedAd = new LGRewardedVideoAd();
            fullscreenAd = new LGFullScreenVideoAd();
        }

        public bool NeedWatchFullscreenAd()
        {
            return _fullscreenAdCount < _fullscreenAdLimit;
        }

        public void CountFullscreenAd()
        {
            ++_fullscreenAdCount;
        }

        public void ResetFullscreenAd()
        {
            _fullscreenAdCount = 0;
        }

        /// <summary>
        /// A rewarded video just watched spares the next fullscreen ad.
        /// </summary>
        public void FillFullscreenAdCount()
        {
            _fullscreenAdCount = _fullscreenAdLimit;
        }
    }
}
