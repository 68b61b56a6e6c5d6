/*
 * Wraps one enemy character. Init caches its collider and NavMeshAgent and disables the agent;
 * Fight and Die switch its state and drive the Animator. EnemyGroup calls Init on each enemy and
 * Die on the ones it removes.
 */
using UnityEngine;
using UnityEngine.AI;

namespace EvnoLor
{
    public class EnemyController : MonoBehaviour
    {
        #region Parameters
        public enum EEnemyState
        {
            None,
            Fight,
            Dead,
        }

        [SerializeField]
        private int _priority = 0;
        #endregion

        #region Public Properties
        public GameObject activeModel;
        public Animator anim;

        public NavMeshAgent Agent { get { return _agent; } }
        public int Priority { get { return _priority; } }
        public EEnemyState State { get; private set; }
        #endregion

        #region Private Properties
        private Collider _collider;
        private NavMeshAgent _agent;

        private float _dt;
        #endregion

        #region Public Methods
        public void Init()
        {
            _collider = GetComponent<Collider>();
            SetupAgent();
            SetupAnimator();
        }

        private void SetupAnimator()
        {
            anim.applyRootMotion = false;
        }

        private void SetupAgent()
        {
            _agent = GetComponent<NavMeshAgent>();
            // The agent is disabled at setup so it does not steer the enemy.
            _agent.enabled = false;
        }

        public void Tick(float deltaTime)
        {
            _dt = deltaTime;
        }

        public void Fight()
        {
            State = EEnemyState.Fight;
            anim.SetBool(Globals.ANIM_PARAMETER_ATTACK, true);
        }

        /// <summary>
        /// Disables the agent and collider so the body neither moves nor takes part in physics
        /// queries. A negative destroyTime keeps the object; zero or more destroys it after that
        /// many seconds.
        /// </summary>
        public void Die(float destroyTime)
        {
            State = EEnemyState.Dead;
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
