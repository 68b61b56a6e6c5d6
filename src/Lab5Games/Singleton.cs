using UnityEngine;

namespace Lab5Games
{
    /// <summary>
    /// A scene's single instance of T, found lazily (and found again after its object is destroyed).
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }

                return _instance;
            }
        }
    }

    /// <summary>
    /// As Singleton, but creates its object when none exists.
    /// </summary>
    public class MonoSingletonBase<T> : MonoBehaviour where T : MonoBehaviour, new()
    {
        public static T Instance
        {
            get
            {
                var instance = Singleton<T>.Instance;
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }

                return instance;
            }
        }
    }

    public class ToastManager : MonoSingletonBase<ToastManager>
    {
        public void ShowToast(string message)
        {
            DebugEx.Log(ELogType.Info, $"Toast: {message}");
        }
    }
}
