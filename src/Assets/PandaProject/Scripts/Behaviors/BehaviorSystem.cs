/*
 * Runs a simple state machine over a serialized array of IBehavior objects, keeping one active
 * behavior and the one before it. Init must be called before Tick does anything, and it switches
 * to the behavior whose Id matches initBehavior when one is named. Tick passes the frame delta to
 * the active behavior's OnUpdate. SwitchBehavior and StopActiveBehavior make the OnEnd and OnStart
 * calls that behaviors use to set themselves up and tear down.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;

namespace EvnoLor.Behaviors
{
    public class BehaviorSystem : SerializedMonoBehaviour
    {
        /// <summary>
        /// Looked up by Id in SwitchBehavior; when two entries share an Id, the first one in array
        /// order wins.
        /// </summary>
        public IBehavior[] behaviors = new IBehavior[1];

        /// <summary>
        /// Null or empty leaves nothing active after Init, so Tick does nothing until
        /// SwitchBehavior is called.
        /// </summary>
        public string initBehavior;

        protected IBehavior _activeBehavior;

        protected IBehavior _lastBehavior;

        protected bool _initialized;

        /// <summary>
        /// current behavior is actived
        /// </summary>
        public IBehavior Active => _activeBehavior;

        public IBehavior Last => _lastBehavior;

        public void Init()
        {
            _initialized = true;

            if (!string.IsNullOrEmpty(initBehavior)) 
            {
                SwitchBehavior(initBehavior);
            }
        }

        public void Tick(float deltaTime)
        {
            if (!_initialized)
            {
                return;
            }

            if (_activeBehavior != null)
            {
                _activeBehavior.OnUpdate(this, deltaTime);
            }
        }

        public void SwitchBehavior(string id)
        {
            // An Id that matches no entry throws, and the current behavior keeps running.
            var target = GetBehavior(id);

            if (target == null)
            {
                throw new NullReferenceException($"Behavior is null: id= {id}.");   
            }

            // Switching to the behavior that is already active does nothing, and neither OnEnd nor
            // OnStart runs again. The old behavior ends before the new one starts, and Active
            // still returns the old behavior while target.OnStart runs.
            if (_activeBehavior != target)
            {
                _activeBehavior?.OnEnd(this);
                target.OnStart(this);
                _lastBehavior = _activeBehavior;
                _activeBehavior = target;
            }
        }

        public void StopActiveBehavior()
        {
            if (_activeBehavior != null)
            {
                _activeBehavior.OnEnd(this);
            }

            // Last is overwritten even when nothing was active, so it can become null.
            _lastBehavior = _activeBehavior;
            _activeBehavior = null;
        }

        public IEnumerable<Type> GetFilteredTypeList()
        {
            // Yields each concrete type in IBehavior's own assembly that implements IBehavior and
            // is not an open generic definition; types in other assemblies are not included.
            var q = from x in typeof(IBehavior).Assembly.GetTypes()
                    where !x.IsAbstract
                    where !x.IsGenericTypeDefinition
                    where typeof(IBehavior).IsAssignableFrom(x)
                    select x;

            return q;
        }

        private IBehavior GetBehavior(string id)
        {
            foreach (var behavior in behaviors)
            {
                if(behavior.Id == id)
                {
                    return behavior;
                }
            }

            return null;
        }
    }
}
