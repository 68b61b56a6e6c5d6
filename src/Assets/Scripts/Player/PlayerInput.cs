/*
 * Reads the Move action each frame and writes it into the PlayerController's inputs, turning the
 * 2D stick value into a world direction relative to the main camera. Reading starts only after
 * Init. Enabling or disabling the component enables or disables the controls.
 */
using Lab5Games;
using UnityEngine;

namespace EvnoLor
{
    public class PlayerInput : MonoBehaviour
    {
        #region Private Properties
        private PlayerController _player;
        private PlayerControls _playerControls;
        private Camera _mainCam;

        private Vector2 _move;

        private bool _initialized;
        #endregion

        #region Public Methods
        public void Init()
        {
            _initialized = true;
        }

        private void ReadInput()
        {
            _move = _playerControls.Player.Move.ReadValue<Vector2>();
        }

        private void HandleInput()
        {
            _player.inputs.horizontal = _move.x;
            _player.inputs.vertical = _move.y;
            // The raw magnitude is the move amount, so partial stick deflection gives slower
            // movement.
            _player.inputs.moveAmout = _move.magnitude;
            _player.inputs.moveDirection = GetMoveDirection().normalized;
        }

        /// <summary>
        /// Camera axes are flattened onto the ground plane, so a tilted camera does not tilt
        /// movement; stick (1, 0) yields the camera's flattened right.
        /// </summary>
        private Vector3 GetMoveDirection()
        {
            Vector3 forward = Vector3.ProjectOnPlane(_mainCam.transform.forward, Vector3.up);
            Vector3 right = Vector3.ProjectOnPlane(_mainCam.transform.right, Vector3.up);
            return right * _move.x + forward * _move.y;
        }
        #endregion

        #region MonoBehaviour Functions
        private void Awake()
        {
            _player = GetComponent<PlayerController>();
            _playerControls = new PlayerControls();
            _mainCam = Camera.main;
        }

        private void OnEnable()
        {
            _playerControls.Enable();
        }

        private void OnDisable()
        {
            _playerControls.Disable();
        }

        private void Update()
        {
            if (_initialized == false)
                return;

            ReadInput();
            HandleInput();
        }
        #endregion
    }
}
