/*
 * Initializes the LightGameSDK on Start with app, login and one-key-login settings, registers the
 * privacy and anti-addiction callbacks, and starts ApmAgent. In this class, the main title scene
 * is loaded only from SdkInitCallback.OnInitSuccess, which first initializes the
 * MelravanAdsManager on the same GameObject. The nested callbacks report SDK results to Unity's
 * console, Log.D, DebugEx and sometimes an on-screen toast. RealNameVerified and
 * GetDeviceRealNameVerifiedInfo forward to the SDK and fall back to the default callbacks here
 * when given null.
 */
using System.Runtime.CompilerServices;
using ByteDance.Union;
using EvnoLor;
using JetBrains.Annotations;
using Lab5Games;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class InitMelravan : MonoBehaviour
{
    public bool debug;

    public void Init()
    {
        string appID = "YOUR_APP_ID";
        string channel = "jrtt";
        
        
        //3.SDK 初始化回调（需要在初始化 SDK 之前添加监听）
        ByteDance.Union.LightGameSdkHelper.LightGameSDK.AddSdkInitCallback(new SdkInitCallback(gameObject));
        // Sets NORMAL login mode and one-key login through the CM, CU and CT settings. It also
        // enables the float ball, hides the default logo and requests the nickname system before
        // Build produces the config.
        LightGameSDK.Init(new LightGameConfig.Builder()
            .AppID(appID)
            .AppName("熊猫溜溜溜_android")
            .AppCompanyName("Bribetia")
            .AppPrivacyTime(new PrivacyTime(2008, 1, 1), new PrivacyTime(2050, 12, 31))
            .AppCompanyRegisterAddress("Macau")
            .Channel(channel)
            .LoginMode(LightGameConfig.LoginMode.NORMAL)
            .OneKeyLogin(new LGOneKeyLoginConfig()
                .setCMSetting("YOUR_CM_APP_ID", "YOUR_CM_APP_KEY")
                .setCUSetting("YOUR_CU_APP_ID", "YOUR_CU_APP_KEY")
                .setCTSetting("YOUR_CT_APP_ID", "YOUR_CT_APP_KEY"))
            .EnableFloatBall(true)
            .ShowDefaultLogo(false)
            .RequestNickSystem(true).Build()
        );
        //2.设置 SDK 通用自定义隐私屏回调
        ByteDance.Union.LightGameSdkHelper.LightGameSDK.SetPrivacyPolicyCallback(new LGPrivacyPolicyCallback());
        //4.防沉迷注册
        ByteDance.Union.LightGameSdkHelper.LightGameSDK.SetAntiAddictionGlobalCallback(new LGAntiAddiGlobalCallback());
        ApmAgent.Init();
        
        // This log only marks that the calls above returned. SDK success is reported separately
        // through OnInitSuccess.
        DebugEx.Log(ELogType.Info, "Melravan SDK initialized.");
    }

    public void RealNameVerified(ILGRealNameVerifiedCallback verifiedCallback)
    {
        // ?? puts in RealNameVerifiedCallback when the caller passes null, so the SDK always
        // receives a callback.
        ByteDance.Union.LightGameSdkHelper.LightGameSDK.RealNameVerified(verifiedCallback ?? new RealNameVerifiedCallback());
    }


    public void GetDeviceRealNameVerifiedInfo(ILGDeviceRealNameVerifiedInfoCallback verifiedCallback)
    {
         ByteDance.Union.LightGameSdkHelper.LightGameSDK.GetDeviceRealNameVerifiedInfo(verifiedCallback ?? new DeviceRealNameVerifiedInfoCallback());
    }


    private void Start()
    {
        // Runs Init once, before this component's first Update.
        Init();
    }
    
    
    
    
    
    
    // ================== Class definition, won't be shown in inspector
    private sealed class SdkInitCallback : ILGSdkInitCallback
    {
        private GameObject _gameObject;

        public SdkInitCallback(GameObject gameObject)
        {
            _gameObject = gameObject;
        }

        public void OnInitSuccess()
        {
            Log.D("LightGameSdk init success");
            
            DebugEx.Log(ELogType.Debug, "Init Melravan success.");
            // Needs a MelravanAdsManager on the InitMelravan GameObject and a Startup in a loaded
            // scene. If either is missing, these calls throw NullReferenceException.
            _gameObject.GetComponent<MelravanAdsManager>().Init();
            FindObjectOfType<Startup>().LoadMainTitle();
        }

        /// <summary>
        /// Has no body, so nothing here starts the ads manager or loads the main title.
        /// </summary>
        public void OniOSSdkInitSuccess(string deviceID, string installID, string ssID, string userUniqueID)
        {
            //ioS 特有的方法。安卓内部已经添加到 OnInitSuccess 内部
        }
    }

    private sealed class LGPrivacyPolicyCallback : ILGPrivacyPolicyCallback
    {
        /// <summary>
        /// The annotations declare that neither the array nor any of its items is null, which the
        /// fixed literal below satisfies.
        /// </summary>
        [return: NotNull]
        [return: ItemNotNull]
        public string[] onUserAgree()
        {
            //【2】通过回调 OnUserAgree 方法获取完成用户授权后需要动态申请的权限列表
            Debug.Log("onUserAgree");
            return new string[]
            {
                "android.permission.READ_PHONE_STATE",
                "android.permission.WRITE_EXTERNAL_STORAGE",
                "android.permission.READ_EXTERNAL_STORAGE",
                "android.permission.ACCESS_COARSE_LOCATION",
                "android.permission.ACCESS_FINE_LOCATION",
            };
        }
    }
    
    
    private sealed class LGAntiAddiGlobalCallback : ILGAntiAddictionGlobalCallback
    {
        public void onTriggerAntiAddiction(LGAntiAddictionGlobalResult result)
        {
            //场景1 下的结果1、2.场景2 下的关闭 SDK  游戏时长不足 弹窗时触发。
            string msg = "TriggerAntiAddiction 是否关闭应用：" + result.ExitApp + "-- errno : " + result.Errno +
                         "-- errorMsg : " + result.ErrMsg;
            Log.D(msg);
            MonoSingletonBase<ToastManager>.Instance.ShowToast(msg);
            // Every result has already been logged and toasted above. Only the pre-reminder errno
            // adds a log of CanPlayTime.
            if (LGAntiAddictionGlobalResult.CODE_ANTI_PRE_REMINDER == result.Errno)
            {
                // 场景1 下的结果 1 前置提醒：游戏时长还剩 1mim
                Log.D("TriggerAntiAddiction 前置提醒：游戏时常还剩" + result.CanPlayTime + "min");
            }
        }
    }
    
    
    /// <summary>
    /// Each outcome goes to the console, a toast and DebugEx: errno and message on failure, isAdult
    /// on success.
    /// </summary>
    private sealed class RealNameVerifiedCallback : ILGRealNameVerifiedCallback
    {
        public void OnFail(LGSDKBaseResult result)
        {
            //实名认证失败
            string msg = "RealNameVerified OnFail:" + result.Errno + ",errMsg:" + result.ErrMsg;
            Debug.Log(msg);
            MonoSingletonBase<ToastManager>.Instance.ShowToast(msg);
            DebugEx.Log(ELogType.Debug, msg);
        }

        public void OnSuc(bool isAdult)
        {
            //实名认证成功
            string msg = "RealNameVerified onSuc isAdult:" + isAdult;
            Debug.Log(msg);
            MonoSingletonBase<ToastManager>.Instance.ShowToast(msg);
            DebugEx.Log(ELogType.Debug,msg);
        }
    }

    /// <summary>
    /// Unlike RealNameVerifiedCallback, this one only logs and shows no toast.
    /// </summary>
    private sealed class DeviceRealNameVerifiedInfoCallback : ILGDeviceRealNameVerifiedInfoCallback
    {
        public void OnFail(LGSDKBaseResult result)
        {
            // 获取信息失败
            Debug.Log("get device Verified info OnFail:" + result.Errno + ",errmsg:" + result.ErrMsg);
            DebugEx.Log(ELogType.Debug,"get device Verified info OnFail:" + result.Errno + ",errmsg:" + result.ErrMsg);

        }

        public void OnSuc(bool isRealNameVerified, bool isAdult)
        {
            Debug.Log("get device Verified onSuc isRealNameVerified:" + isRealNameVerified + "---isAdult:" + isAdult);
            DebugEx.Log(ELogType.Debug,
                "get device Verified onSuc isRealNameVerified:" + isRealNameVerified + "---isAdult:" + isAdult);
        }
    }
}
