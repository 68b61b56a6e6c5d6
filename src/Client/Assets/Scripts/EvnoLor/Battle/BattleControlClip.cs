/*
 * Timeline track and clip for battle control phases. While building its mixer, the track copies
 * each clip's timeline start and end into the clip asset and labels the clip with its control
 * type. The clip's CreatePlayable clones the template behavior and copies those times, the control
 * type and the owner's BattleSystem into the clone. A clip's times are therefore only as current
 * as the last mixer pass over the track.
 */
using data;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace EvnoLor.Battle
{
    [TrackColor(1, 0.15f, 0.15f)]
    [TrackClipType(typeof(BattleControlClip))]
    public class BattleControlTrack : TrackAsset  
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            foreach (var timelineClip in GetClips())
            {
                var clip = timelineClip.asset as BattleControlClip;
                if (clip)
                {
                    // The clip asset cannot see its own timeline placement, so the track writes it
                    // here for CreatePlayable to use.
                    clip.start = timelineClip.start;
                    clip.end = timelineClip.end;
                    timelineClip.displayName = clip.controls.ToString();
                }
            }
            
            ScriptPlayable<BattleControlBehavior> scriptPlayable 
                = ScriptPlayable<BattleControlBehavior>.Create (graph, inputCount);
            return scriptPlayable;
        }
    }

    [System.Serializable]
    public class BattleControlClip : PlayableAsset, ITimelineClipAsset {
        /// <summary>
        /// Hidden because the track writes these values, not the inspector.
        /// </summary>
        [HideInInspector] public double start, end;

        public EBattleControls controls;
        
        public BattleControlBehavior template = new BattleControlBehavior ();
        public ClipCaps clipCaps {
            get { return ClipCaps.None; }
        }

        public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<BattleControlBehavior>.Create (graph, template);
            
            // Settings go on the clone held by the playable, not on the shared template.
            BattleControlBehavior clone = playable.GetBehaviour();
            clone.start = start;
            clone.end = end;
            clone.system = owner.GetComponent<BattleSystem>(); 

            clone.controls = controls;
            
            return playable;
        }
    }
}
