/*
 * Moves the player with a CharacterController and holds the recruited followers, whose count sets
 * the player's level. Each frame Tick acts only in the Normal state: it applies gravity, turns
 * toward the input direction, moves forward and updates the move animation, using inputs that
 * PlayerInput writes. Fight, WinFight and Die change state and pass orders on to every follower.
 */
using Lab5Games;
using System.Collections.Generic;
using UnityEngine;

namespace EvnoLor
{
    public class PlayerController : MonoBehaviour
    {
        #region Parameters
        public enum EPlayerState
        {
            Normal,
            Fight,
            Dead,
        }

        [System.Serializable]
        public class PlayerStats
        {
            // Move
            public float moveSpeed = 10.0f;
        }

        [System.Serializable]
        public class PlayerInputs
        {
            public float horizontal;
            public float vertical;
            public float moveAmout;
            public Vector3 moveDirection;
        }

        [System.Serializable]
        public class PlayerStates
        {
            public bool onGround;
            public bool onFight;
            /// <summary>
            /// Set true by Init; EnemyFOV ignores the player while this is false or while onFight
            /// is true.
            /// </summary>
            public bool isVisible;
        }

        public PlayerStats stats;
        public PlayerInputs inputs;
        public PlayerStates states;
        public GameObject activeModel;
        public Animator anim;
        public UI.CharacterLevelDisplay levelDisplay;
        public PickupSystem pickupSystem;
        public DG.Tweening.DOTweenAnimation cameraUpTween;
        #endregion

        #region Public Properties
        public EPlayerState State { get; private set; }
        public List<FollowerController> Followers { get { return _followers; } }
        /// <summary>
        /// A player with no followers is level 1; three followers give level 4.
        /// </summary>
        public int Level { get { return _followers.Count + 1; } }
        public int FollowerCount { get { return _followers.Count; } }
        #endregion

        #region Private Properties
        private List<FollowerController> _followers = new List<FollowerController>();

        private CharacterController _controller;

        private float _dt;
        private float _vSpeed;
        #endregion

        #region Public Properties
        /// <summary>
        /// Scales movement and the move animation value, and is passed to each follower's follow
        /// behavior when that follower is added.
        /// </summary>
        [HideInInspector]
        public float speedMultiplyer = 1.0f;
        #endregion

        #region Public Methods
        public void Init()
        {
            State = EPlayerState.Normal;

            states.isVisible = true;

            SetupAnimator();

            levelDisplay.Show();
            levelDisplay.SetLevel(this.Level, false);

            GetComponent<PlayerInput>().Init();
        }

        private void SetupAnimator()
        {
            anim.applyRootMotion = false;
        }

        /// <summary>
        /// The Fight and Dead states do nothing here, so the player neither moves nor falls during
        /// a fight.
        /// </summary>
        public void Tick(float deltaTime)
        {
            _dt = Time.deltaTime;

            switch (State)
            {
                case EPlayerState.Normal:
                    states.onGround = ApplyGravity();
                    TurnOnNormal();
                    MoveOnNormal();
                    HandleAnimationsOnNormal();
                    break;
            }
        }

        /// <summary>
        /// Casts 0.7 units down from 0.6 above the feet, so ground from 0.6 above to 0.1 below the
        /// feet counts. On a hit, the player snaps to the hit point and vertical speed resets to
        /// -Gravity; otherwise speed grows downward by Gravity per second. For example, after 0.5 s
        /// of falling, _vSpeed is -9.8 - 4.9 = -14.7.
        /// </summary>
        private bool ApplyGravity()
        {
            Vector3 origin = this.transform.position;
            origin.y += 0.6f;
            Vector3 direction = -Vector3.up;
            float distance = 0.7f;

            if (Physics.Raycast(origin, direction, out RaycastHit hitInfo, distance))
            {
                _vSpeed = -Globals.Gravity;
                this.transform.position = hitInfo.point;
                return true;
            }
            else
            {
                _vSpeed -= Globals.Gravity * _dt;
                _controller.Move(new Vector3(0, _vSpeed, 0) * _dt);
                return false;
            }
        }

        private void TurnOnNormal()
        {
            Vector3 direction = inputs.moveDirection;
            direction.y = 0;

            // With no input the player keeps its facing, since LookRotation needs a non-zero
            // direction.
            if (direction == Vector3.zero)
                direction = this.transform.forward;

            this.transform.rotation = Quaternion.LookRotation(direction);
        }

        private void MoveOnNormal()
        {
            float speed = stats.moveSpeed * inputs.moveAmout * speedMultiplyer;
            // Movement always follows the facing set by TurnOnNormal; e.g. speed 10, amount 0.5
            // and multiplier 1 give 5 units per second.
            _controller.Move(this.transform.forward * speed * _dt);
        }

        private void HandleAnimationsOnNormal()
        {
            anim.SetFloat(Globals.ANIM_PARAMETER_MOVE, inputs.moveAmout * speedMultiplyer);
        }

        public void ForEach(FollowerAction action)
        {
            for (int i = 0; i < _followers.Count; i++)
            {
                action(_followers[i]);
            }
        }

        /// <summary>
        /// The list grows first, so the level shown at the end already counts the new follower.
        /// </summary>
        public void AddFollower(FollowerController newFollower)
        {
            _followers.Add(newFollower);

            newFollower.Follow(this.transform);

            if (newFollower.behaviorSystem.Active is Behaviors.FollowerFollow followerFollow)
            {
                followerFollow.SetSpeed(speedMultiplyer);
            }

            newFollower.anim.SetTrigger(Globals.ANIM_PARAMETER_JUMP);
            anim.SetTrigger(Globals.ANIM_PARAMETER_JUMP);
            levelDisplay.Show();
            levelDisplay.SetLevel(Level, true);

            DebugEx.Log(ELogType.Log, $"Add a new follower: count= {FollowerCount}.");
        }

        /// <summary>
        /// Removes followers from the end, so the most recently added ones die first; a negative
        /// characterDestroyTime keeps the bodies.
        /// </summary>
        public void DestroyFollowers(int count, float characterDestroyTime)
        {
            while (count > 0)
            {
                count--;

                int lastIndex = _followers.Count - 1;
                _followers[lastIndex].Die(characterDestroyTime);
                _followers.RemoveAt(lastIndex);
            }

            DebugEx.Log(ELogType.Log, $"Remove followers: count= {FollowerCount}.");
        }

        public void Fight()
        {
            State = EPlayerState.Fight;

            states.onFight = true;

            anim.SetBool(Globals.ANIM_PARAMETER_ATTACK, true);

            this.ForEach(x => x.Fight());
        }

        /// <summary>
        /// Returns to Normal so Tick moves the player again, and sends every follower back to
        /// following this transform.
        /// </summary>
        public void WinFight()
        {
            State = EPlayerState.Normal;

            states.onFight = false;

            anim.SetBool(Globals.ANIM_PARAMETER_ATTACK, false);

            this.ForEach(x =>
            {
                x.Follow(this.transform);

                x.anim.SetBool(Globals.ANIM_PARAMETER_ATTACK, false);
            });
        }

        public void Die()
        {
            State = EPlayerState.Dead;

            _controller.enabled = false;

            anim.SetTrigger(Globals.ANIM_PARAMETER_DEAD);
        }

        /// <summary>
        /// Clears the stored inputs so the player stops at once instead of keeping the last stick
        /// value while PlayerInput is off.
        /// </summary>
        public void ToggleInput(bool isOn)
        {
            inputs.horizontal = 0.0f;
            inputs.vertical = 0.0f;
            inputs.moveAmout = 0.0f;
            inputs.moveDirection = Vector3.zero;

            GetComponent<PlayerInput>().enabled = isOn;
        }

        public void Pickup(EnvMechanismKey key)
        {
            pickupSystem.Pickup(key);
        }
        #endregion

        #region MonoBehaviour Functions
        private void Awake()
        {
            _controller = GetComponent<CharacterController>();
        }

        private void Update()
        {
            Tick(Time.deltaTime);
        }
        #endregion
    }
}
