/*
 * Lets the player carry one key, which LateUpdate pins to the pivot each frame until it is thrown.
 * ThrowKey disables input and plays the throw animation; after a delay, Update flies the key along
 * a quadratic Bezier arc. When the flight timer runs out, the key is destroyed and input is
 * restored.
 */
using UnityEngine;

namespace EvnoLor
{
    [RequireComponent(typeof(PlayerController))]
    public class PickupSystem : MonoBehaviour
    {
        #region Serialized Field
        [SerializeField]
        private Transform pivot;
        #endregion

        #region Public Fields
        public Animator anim;
        public float throwAnimTime = 1.0f;

        [HideInInspector]
        public EnvMechanismKey key;
        #endregion

        #region Private Properties
        private PlayerController _player;
        #endregion

        #region Private Properties - Key Moving
        private Vector3 _keyStart;
        private Vector3 _keyTarget;
        private float _keyMoveDuration;
        private float _keyMoveTimer;
        private bool _keyMoving;
        #endregion

        #region Public Methods
        /// <summary>
        /// Any key already held is dropped first, so at most one key is carried.
        /// </summary>
        public void Pickup(EnvMechanismKey obj)
        {
            if (key != null)
                Down();

            key = obj;
            key.Pick();
        }

        public void Down()
        {
            if (key != null)
            {
                key.Down();
                key.transform.position = this.transform.position;
            }

            key = null;
        }

        /// <summary>
        /// Does nothing without a key. keyMoveDuration must be above zero, since Update divides by
        /// it; the flight starts only after throwAnimTime seconds.
        /// </summary>
        public void ThrowKey(Vector3 target, float keyMoveDuration)
        {
            if (key != null)
            {
                _player.ToggleInput(false);
                anim.SetTrigger(Globals.ANIM_PARAMETER_THROW);

                _keyStart = key.transform.position;
                _keyTarget = target;
                _keyMoveTimer = keyMoveDuration;
                _keyMoveDuration = keyMoveDuration;

                // 等待播放動畫
                Lab5Games.Task.UTimer.CreateTask(x => _keyMoving = true, throwAnimTime, true);
            }
        }
        #endregion

        #region Private Methods
        private Vector3 CalculateKeyMovePosition(float t)
        {
            Vector3 p0 = _keyStart;
            // The control point is 10 units above the start, so the key arcs upward before
            // dropping onto the target.
            Vector3 p1 = _keyStart + new Vector3(0f, 10f, 0f);
            Vector3 p2 = _keyTarget;

            return Lab5Games.BezierCurve.QuadraticCurve(t, p0, p1, p2);
        }
        #endregion

        #region MonoBehaviour Functions
        private void Update()
        {
            if (_keyMoving)
            {
                _keyMoveTimer -= Time.deltaTime;

                // The timer counts down, so 1 - keyMoveT runs from 0 to 1 along the curve; with
                // duration 2, after 0.5 s the key is at t = 0.25.
                float keyMoveT = Mathf.Clamp01(_keyMoveTimer / _keyMoveDuration);
                key.transform.position = CalculateKeyMovePosition(1.0f - keyMoveT);

                // Clamp01 pins the value to exactly 0 once the timer passes zero, so this end
                // check is reached.
                if (keyMoveT == 0.0f)
                {
                    _player.ToggleInput(true);
                    Destroy(key.gameObject);
                    key = null;
                    _keyMoving = false;
                }
            }
        }

        private void LateUpdate()
        {
            if (_keyMoving == false && key != null)
            {
                key.transform.position = pivot.position;
            }
        }

        private void Awake()
        {
            _player = GetComponent<PlayerController>();
        }
        #endregion
    }
}
