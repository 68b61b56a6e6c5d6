/*
 * Timeline track that blocks player input while its clips play and restores it on pause or clip
 * end. Both actions run only in play mode, and input is restored only while GameManager reports
 * the game as running. The track's mixer is itself a PlayerInputsBehavior, so its own play and
 * pause callbacks also toggle input. The mixer pass relabels every clip "Inactive Player Inputs".
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace EvnoLor.Battle
{
    [TrackColor(0.15f, 0.15f, 1)]
    [TrackClipType(typeof(PlayerInputsClip))]
    public class PlayerInputsTrack : TrackAsset  
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            foreach (var timelineClip in GetClips())
            {
                var clip = timelineClip.asset as PlayerInputsClip;
                // Only renames the clips. The returned mixer carries no per-clip data.
                if (clip) timelineClip.displayName = "Inactive Player Inputs";
            }
            
            ScriptPlayable<PlayerInputsBehavior> scriptPlayable 
                = ScriptPlayable<PlayerInputsBehavior>.Create (graph, inputCount);
            return scriptPlayable;
        }
    }
    
	[System.Serializable]
    public class PlayerInputsClip : PlayableAsset, ITimelineClipAsset {
        public PlayerInputsBehavior template = new PlayerInputsBehavior ();
        public ClipCaps clipCaps {
            get { return ClipCaps.None; }
        }
    
        public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
        {
            // Each playable gets a clone of the template behavior.
            return ScriptPlayable<PlayerInputsBehavior>.Create (graph, template);
        }
    }

    public class PlayerInputsBehavior : PlayableBehaviour {
        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // Skips GameManager while previewing the timeline in the editor outside play mode.
            if (Application.isPlaying)
            {
                GameManager.Instance.player.ToggleInput(false);
            }
        }
        public override void OnBehaviourPause (Playable playable, FrameData info)
        {
            if (Application.isPlaying)
            {
                // Keeps input off once the game is no longer running, for example after a defeat.
                if(GameManager.GameRunning) GameManager.Instance.player.ToggleInput(true);
            }
        }
    }
}
