// Stand-in for the ByteDance LightGame SDK (ByteDance.Union): sign-in, real-name, anti-addiction, ads, APM and log
// services that cannot be had here. Init succeeds and its init callbacks get OnInitSuccess; real-name verification and
// device verification info answer OnFail (no such service here); the anti-addiction callback fires only when
// TriggerAntiAddiction is called; the ad units answer their fail callback unless SetNextResult says otherwise.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ByteDance.Union
{
    public struct PrivacyTime
    {
        public PrivacyTime(int year, int month, int day) { }
    }

    public class LGOneKeyLoginConfig
    {
        public LGOneKeyLoginConfig setCMSetting(string appId, string appKey) => this;
        public LGOneKeyLoginConfig setCUSetting(string appId, string appKey) => this;
        public LGOneKeyLoginConfig setCTSetting(string appId, string appKey) => this;
    }

    public class LightGameConfig
    {
        public enum LoginMode { NORMAL }

        public class Builder
        {
            public Builder AppID(string appId) => this;
            public Builder AppName(string name) => this;
            public Builder AppCompanyName(string name) => this;
            public Builder AppPrivacyTime(PrivacyTime start, PrivacyTime end) => this;
            public Builder AppCompanyRegisterAddress(string address) => this;
            public Builder Channel(string channel) => this;
            public Builder LoginMode(LightGameConfig.LoginMode mode) => this;
            public Builder OneKeyLogin(LGOneKeyLoginConfig config) => this;
            public Builder EnableFloatBall(bool enable) => this;
            public Builder ShowDefaultLogo(bool show) => this;
            public Builder RequestNickSystem(bool request) => this;
            public LightGameConfig Build() => new LightGameConfig();
        }
    }

    public class LGSDKBaseResult
    {
        public int Errno;
        public string ErrMsg;
    }

    public class LGAntiAddictionGlobalResult : LGSDKBaseResult
    {
        public const int CODE_ANTI_PRE_REMINDER = 1;
        public bool ExitApp;
        public int CanPlayTime;
    }

    public interface ILGSdkInitCallback
    {
        void OnInitSuccess();
    }

    public interface ILGPrivacyPolicyCallback { string[] onUserAgree(); }
    public interface ILGAntiAddictionGlobalCallback { void onTriggerAntiAddiction(LGAntiAddictionGlobalResult result); }

    public interface ILGRealNameVerifiedCallback
    {
        void OnFail(LGSDKBaseResult result);
    }

    public interface ILGDeviceRealNameVerifiedInfoCallback
    {
        void OnFail(LGSDKBaseResult result);
    }

    public class LightGameSDK
    {
        private const int NO_SERVICE = -1;
        internal static bool s_Initialized;
        private readonly List<ILGSdkInitCallback> m_InitCallbacks = new List<ILGSdkInitCallback>();
        private ILGAntiAddictionGlobalCallback m_AntiAddiction;

        public static void Init(LightGameConfig config)
        {
            s_Initialized = true;
            foreach (var callback in LightGameSdkHelper.LightGameSDK.m_InitCallbacks) callback.OnInitSuccess();
        }

        /// <summary>The user agrees to the privacy screen at once: the SDK asks for the permissions the game lists.</summary>
        public void SetPrivacyPolicyCallback(ILGPrivacyPolicyCallback callback) =>
            Debug.Log("LightGameSDK: asking for permissions: " + string.Join(", ", callback.onUserAgree()));

        public void AddSdkInitCallback(ILGSdkInitCallback callback)
        {
            m_InitCallbacks.Add(callback);
            if (s_Initialized) callback.OnInitSuccess();
        }

        public void SetAntiAddictionGlobalCallback(ILGAntiAddictionGlobalCallback callback) => m_AntiAddiction = callback;

        /// <summary>Stand-in only: what the anti-addiction service would push to the game.</summary>
        public void TriggerAntiAddiction(LGAntiAddictionGlobalResult result) => m_AntiAddiction?.onTriggerAntiAddiction(result);

        public void RealNameVerified(ILGRealNameVerifiedCallback callback) =>
            callback.OnFail(new LGSDKBaseResult { Errno = NO_SERVICE, ErrMsg = "no real-name service here" });

        public void GetDeviceRealNameVerifiedInfo(ILGDeviceRealNameVerifiedInfoCallback callback) =>
            callback.OnFail(new LGSDKBaseResult { Errno = NO_SERVICE, ErrMsg = "no real-name service here" });
    }

    public static class LightGameSdkHelper
    {
        public static LightGameSDK LightGameSDK { get; internal set; } = new LightGameSDK();
    }

    public static class ApmAgent
    {
        public static void Init() { }
    }

    public static class Log
    {
        public static void D(string message) => Debug.Log("[LightGameSDK] " + message);
    }

    public enum LGAdResult { Fail, Watched, Quit }

    /// <summary>An ad unit. There is no ad network here: an ad fails unless a test's own call sets the next result.</summary>
    public abstract class LGVideoAd
    {
        private LGAdResult m_Next;

        public void SetNextResult(LGAdResult result) => m_Next = result;

        protected LGAdResult TakeNext()
        {
            var result = m_Next;
            m_Next = LGAdResult.Fail;
            return result;
        }
    }

    public class LGRewardedVideoAd : LGVideoAd
    {
        public void Show(Action<bool> onClose, Action onQuit, Action onShow, Action onFail)
        {
            var result = TakeNext();
            if (result == LGAdResult.Fail) { onFail(); return; }
            onShow();
            if (result == LGAdResult.Quit) onQuit();
            else onClose(true);
        }
    }

    public class LGFullScreenVideoAd : LGVideoAd
    {
        public void Show(Action onClose, Action onQuit, Action onFail)
        {
            var result = TakeNext();
            if (result == LGAdResult.Fail) onFail();
            else if (result == LGAdResult.Quit) onQuit();
            else onClose();
        }
    }
}
