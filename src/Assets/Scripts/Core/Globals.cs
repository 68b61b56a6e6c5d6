/*
 * Gathers the Animator parameter names and PlayerPrefs keys that the other scripts share, plus the
 * gravity used by PlayerController's fall.
 */
using UnityEngine;

namespace EvnoLor
{
    public static class Globals
    {
        #region Animator Parameter
        public const string ANIM_PARAMETER_MOVE = "move";
        public const string ANIM_PARAMETER_ATTACK = "attack";
        public const string ANIM_PARAMETER_JUMP = "jump";
        public const string ANIM_PARAMETER_DEAD = "dead";
        public const string ANIM_PARAMETER_THROW = "throw";
        public const string ANIM_PARAMETER_VICTORY = "victory";

        #endregion

        #region PlayerPrefs
        /// <summary>
        /// Renaming any of these keys leaves values saved under the old key unread.
        /// </summary>
        public const string PLAYERPREFS_LEVEL = "level";
        public const string PLAYERPREFS_COIN = "coin";
        public const string PLAYERPREFS_FOLLOWER = "follower";
        public const string PLAYERPREFS_REWARD_ID = "reward_id";
        #endregion

        #region Fields
        /// <summary>
        /// This is a static field rather than a constant, so it can be changed at runtime.
        /// </summary>
        public static float Gravity = 9.8f;
        #endregion
    }
}
