/*
 * Controls one follower through a behavior system whose behaviors are switched by name (Patrol,
 * Follow, Fight). Init caches the collider and agent, turns off root motion and initializes the
 * behaviors; Update ticks the active behavior each frame. PlayerController calls Follow when it
 * recruits the follower, Fight and Follow around battles, and Die when it removes followers.
 */
using UnityEngine;
using UnityEngine.AI;

namespace EvnoLor
{
    public class FollowerController : MonoBehaviour
    {
        #region Parameters
        public GameObject activeModel;
        public Animator anim;
        public Behaviors.BehaviorSystem behaviorSystem;
        #endregion

        #region Public Properties
        public NavMeshAgent Agent { get { return _agent; } }
        #endregion

        #region Private Properties
        private Collider _collider;
        private NavMeshAgent _agent;

        private float _dt;
        #endregion

        #region Public Events
        public BetterEvent onFollow;
        #endregion

        #region Private Constants
        private const string BEHAVIOR_PATROL = "Patrol";
        private const string BEHAVIOR_FOLLOW = "Follow";
        private const string BEHAVIOR_FIGHT = "Fight";
        #endregion

        #region Public Methods
        public void Init()
        {
            _collider = GetComponent<Collider>();
            SetupAgent();
            SetupAnimator();
            SetupBehavior();
        }

        private void SetupAnimator()
        {
            anim.applyRootMotion = false;
        }

        private void SetupAgent()
        {
            _agent = GetComponent<NavMeshAgent>();
        }

        private void SetupBehavior()
        {
            behaviorSystem.Init();
        }

        public void Tick(float deltaTime)
        {
            behaviorSystem.Tick(deltaTime);
        }

        /// <summary>
        /// The collider is disabled, onFollow raised and the target set only when the switch leaves
        /// a FollowerFollow behavior active. A disabled collider keeps the follower out of later
        /// overlap searches such as SearchFollower's.
        /// </summary>
        public void Follow(Transform target)
        {
            behaviorSystem.SwitchBehavior(BEHAVIOR_FOLLOW);
            if (behaviorSystem.Active is Behaviors.FollowerFollow followerFollow)
            {
                _collider.enabled = false;
                onFollow.Invoke();
                followerFollow.target = target;
            }
        }

        public void Fight()
        {
            behaviorSystem.SwitchBehavior(BEHAVIOR_FIGHT);
        }

        /// <summary>
        /// isStopped is set while the agent is still enabled, since the agent is switched off right
        /// after. A negative destroyTime keeps the object.
        /// </summary>
        public void Die(float destroyTime)
        {
            behaviorSystem.StopActiveBehavior();
            _agent.isStopped = true;
            _agent.enabled = false;
            _collider.enabled = false;
            anim.SetTrigger(Globals.ANIM_PARAMETER_DEAD);

            if (destroyTime >= 0)
            {
                Destroy(gameObject, destroyTime);
            }
        }
        #endregion

        #region MonoBehaviour Functions
        private void Update()
        {
            Tick(Time.deltaTime);
        }
        #endregion
    }
}
