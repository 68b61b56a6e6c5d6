/*
 * Timeline track and clip that spawn a VFX prefab at the battle player's position plus an offset
 * when the clip starts. The clip's CreatePlayable looks up the BattleSystem on the director's
 * owner and passes it, the prefab and the offset to BattleVFxBehavior.Create. The behavior
 * instantiates the effect when the clip plays, deactivates it on pause, and destroys it when the
 * playable is destroyed.
 */
using System;
using EvnoLor.Battle;
using Lab5Games;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Playables;
using UnityEngine.Timeline;


namespace EvnoLor.Battle
{
    [TrackColor(0.15f, 0.8f, 0.15f)]
    [TrackClipType(typeof(BattleVFxClip))]
    public class BattleVFxTrack : TrackAsset
    {
        protected override void OnCreateClip(TimelineClip clip)
        {
            clip.displayName = "VFx";
        }
    }
    
	[Serializable]
    public class BattleVFxClip : PlayableAsset, ITimelineClipAsset
    {
        public GameObject pfbVFx;
        public Vector3 positionOffsetWithPlayer;
        /// <summary>
        /// No blending, looping, extrapolation or speed changes are offered for these clips.
        /// </summary>
        public ClipCaps clipCaps => ClipCaps.None;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return BattleVFxBehavior.Create(graph, owner.GetComponent<BattleSystem>(), pfbVFx, positionOffsetWithPlayer);
        }
    }

    public class BattleVFxBehavior : PlayableBehaviour
    {
        public BattleSystem system { get; set; }
        public GameObject pfbVFx { get; set; }
        public Vector3 positionOffsetWithPlayer { get; set; }

        private GameObject _instance;
        
        /// <summary>
        /// Stores the dependencies on the behavior instance that the playable owns, because a plain
        /// ScriptPlayable.Create has no way to pass them in.
        /// </summary>
        public static ScriptPlayable<BattleVFxBehavior> Create(PlayableGraph graph, BattleSystem system, GameObject prefab, Vector3 positionOffset)
        {
            var playable = ScriptPlayable<BattleVFxBehavior>.Create(graph);
            playable.GetBehaviour().system = system;
            playable.GetBehaviour().pfbVFx = prefab;
            playable.GetBehaviour().positionOffsetWithPlayer = positionOffset;
            
            return playable;
        }
        
        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // Spawns nothing when no battle system, player or prefab is available.
            if (system == null || system.player == null) return;
            if (pfbVFx == null) return;
            // Replaying the clip replaces the previous effect, so at most one instance per
            // behavior exists.
            if (_instance != null) UnityEngine.Object.Destroy(_instance);

            // Uses world rotation and the player's position at the moment of play. The effect does
            // not follow the player afterwards.
            _instance = UnityEngine.Object.Instantiate(pfbVFx, system.player.transform.position + positionOffsetWithPlayer, Quaternion.identity);
            _instance.name = pfbVFx.name + "[Timeline]";
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            if (_instance != null)
            {
                // Pausing only hides the effect. The object lives on until the clip replays or the
                // playable is destroyed.
                _instance.gameObject.SetActive(false);
            }
        }
        
        public override void OnPlayableDestroy(Playable playable)
        {
	        if (_instance != null)
	        {
		        UnityEngine.Object.Destroy(_instance);
	        }

	        _instance = null;
        }
    }
}
