/*
 * Timeline track whose clips hide the level displays of the player and the enemy group while they
 * play, and show them again on pause or clip end. The clip looks up the BattleSystem on the
 * director's owner, and Create stores it on the behavior. Both callbacks do nothing when the
 * system, player or enemy group is missing.
 */
using System;
using Lab5Games;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace EvnoLor.Battle
{
    [TrackColor(0.5f, 0.55f, 0.15f)]
    [TrackClipType(typeof(BattleLevelFlagsClip))]
    public class BattleLevelFlagsTrack : TrackAsset
    {
        protected override void OnCreateClip(TimelineClip clip)
        {
            // Default label for newly created clips.
            clip.displayName = "Inactive Level Flags";
        
        }
    }

    [Serializable]
    public class BattleLevelFlagsClip : PlayableAsset, ITimelineClipAsset
    {
        public ClipCaps clipCaps => ClipCaps.None;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return BattleLevelFlagsBehavior.Create(graph, owner.GetComponent<BattleSystem>());
        }
    }
        
    public class BattleLevelFlagsBehavior : PlayableBehaviour
    {
        public BattleSystem system { get; set; }

        public static ScriptPlayable<BattleLevelFlagsBehavior> Create(PlayableGraph graph, BattleSystem system)
        {
            var playable = ScriptPlayable<BattleLevelFlagsBehavior>.Create(graph);
            playable.GetBehaviour().system = system;
            
            return playable;
        }
        
        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (system == null) return;
            if (system.player == null || system.enemyGroup == null) return;
            
            system.player.levelDisplay.Hide();
            system.enemyGroup.levelDisplay.Hide();
        }

        /// <summary>
        /// Also runs when the clip finishes or the graph stops, which restores the displays after
        /// the clip's span.
        /// </summary>
        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            if (system == null) return;
            if (system.player == null || system.enemyGroup == null) return;
            
            system.player.levelDisplay.Show();
            system.enemyGroup.levelDisplay.Show();
        }
    }
}
