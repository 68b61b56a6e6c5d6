/*
 * Sends every message to Unity's Debug.Log, Error and Warn included, prefixed with its type, as in
 * "[Warn] low health".
 */
using UnityEngine;

namespace Lab5Games
{
    public enum ELogType
    {
        Log,
        Info,
        Debug,
        Gameplay,
        Warn,
        Warning,
        Error,
    }

    public static class DebugEx
    {
        public static void Log(ELogType type, string message)
        {
            UnityEngine.Debug.Log($"[{type}] {message}");
        }
    }
}
