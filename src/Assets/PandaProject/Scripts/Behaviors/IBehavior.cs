/*
 * Contract that a BehaviorSystem drives: start, end and per-frame update, with an Id that is null
 * unless overridden.
 */
namespace EvnoLor.Behaviors
{
    public abstract class IBehavior
    {
        public abstract void OnStart(BehaviorSystem system);
        public abstract void OnEnd(BehaviorSystem system);
        public abstract void OnUpdate(BehaviorSystem system, float deltaTime);

        public virtual string Id => null;
    }
}
