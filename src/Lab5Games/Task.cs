/*
 * Runs coroutines without needing a scene object. UTask starts each routine on one shared runner
 * component, which is created on first use and kept across scene loads, and calls an optional
 * callback once the routine finishes. UTimer builds on UTask with a routine that waits a delay
 * before calling its action. Yielders caches WaitForSeconds objects by duration, so repeated waits
 * reuse one instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lab5Games.Task
{
    /// <summary>
    /// Runs a routine as a coroutine on a hidden runner that is kept across scenes.
    /// </summary>
    public class UTask
    {
        private static TaskRunner _runner;

        public static UTask CreateTask(IEnumerator routine, Action<UTask> onComplete = null, bool selfRecycle = false)
        {
            var task = new UTask();
            Runner.StartCoroutine(task.Run(routine, onComplete));
            return task;
        }

        private IEnumerator Run(IEnumerator routine, Action<UTask> onComplete)
        {
            // Yielding the nested routine makes Unity run it to the end before the callback runs.
            yield return routine;
            onComplete?.Invoke(this);
        }

        private static TaskRunner Runner
        {
            get
            {
                // Unity's overloaded null check is also true once the runner's object is
                // destroyed, so a new runner is made.
                if (_runner == null)
                {
                    var go = new GameObject("[UTask]");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    _runner = go.AddComponent<TaskRunner>();
                }

                return _runner;
            }
        }

        private class TaskRunner : MonoBehaviour { }
    }

    /// <summary>
    /// Calls an action after a delay (in scaled time).
    /// </summary>
    public class UTimer
    {
        public static UTimer CreateTask(Action<UTimer> action, float delay, bool selfRecycle = false)
        {
            var timer = new UTimer();
            // The action receives the UTimer returned here, not the underlying task.
            UTask.CreateTask(Wait(delay), _ => action(timer));
            return timer;
        }

        private static IEnumerator Wait(float delay)
        {
            yield return Yielders.GetWaitTimes(delay);
        }
    }

    public static class Yielders
    {
        private static readonly Dictionary<float, WaitForSeconds> _waitTimes = new Dictionary<float, WaitForSeconds>();

        public static readonly WaitForEndOfFrame EndOfFrame = new WaitForEndOfFrame();

        public static WaitForSeconds GetWaitTimes(float seconds)
        {
            // Keys are exact float values, so 0.5f and 0.50001f get separate entries.
            if (!_waitTimes.TryGetValue(seconds, out var wait))
            {
                wait = new WaitForSeconds(seconds);
                _waitTimes[seconds] = wait;
            }

            return wait;
        }
    }
}
