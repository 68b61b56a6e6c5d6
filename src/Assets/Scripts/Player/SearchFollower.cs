/*
 * Every searchRate frames, gathers follower colliders within searchDistance and recruits each
 * FollowerController found into the player, raising onTarget before each one.
 */
using UnityEngine;

namespace EvnoLor
{
    [RequireComponent(typeof(PlayerController))]
    public class SearchFollower : MonoBehaviour
    {
        #region Parameters
        public LayerMask followerLayer;

        public int searchRate = 30;
        public float searchDistance = 5.0f;
        #endregion

        #region Private Properties
        private PlayerController _player;

        /// <summary>
        /// At most ten colliders are handled per search.
        /// </summary>
        private Collider[] _hits = new Collider[10];
        #endregion

        #region Public Events
        public BetterEvent onTarget;
        #endregion

        #region Private Constants
        private readonly Color GIZMOS_COLOR = new Color(0.0f, 0.1f, 1.0f, 0.15f);
        #endregion

        #region MonoBehaviour Functions
        private void Update()
        {
            // searchRate must be non-zero because it is used as a modulo divisor.
            if (Time.frameCount % searchRate == 0)
            {
                int hitCount = Physics.OverlapSphereNonAlloc(transform.position, searchDistance, _hits, followerLayer);

                if (hitCount > 0)
                {
                    for (int i = 0; i < hitCount; i++)
                    {
                        // Follow disables a recruited follower's collider once its follow behavior
                        // starts, which keeps it from being found and added again.
                        if (_hits[i].TryGetComponent<FollowerController>(out FollowerController follower))
                        {
                            onTarget.Invoke();
                            _player.AddFollower(follower);
                        }
                    }
                }
            }
        }

        private void Awake()
        {
            _player = GetComponent<PlayerController>();
        }

        /// <summary>
        /// Draws the search radius in the editor while the object is selected.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = GIZMOS_COLOR;

            Gizmos.DrawSphere(transform.position, searchDistance);
        }
        #endregion
    }
}
