// Stand-in for Unity's Playables and Timeline (UnityEngine.Playables, UnityEngine.Timeline): a PlayableDirector plays
// a TimelineAsset: it makes the mixer of each track and the playable of each clip, then each frame calls
// OnBehaviourPlay when a clip starts, ProcessFrame while inside it (GetTime is the clip's local time),
// OnBehaviourPause when it ends, and OnPlayableDestroy when the timeline ends and its graph stops being valid.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public struct FrameData { }

    public class PlayableBehaviour
    {
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
        public virtual void OnPlayableDestroy(Playable playable) { }
        internal PlayableBehaviour Clone() => (PlayableBehaviour)MemberwiseClone();
    }

    internal sealed class PlayableNode
    {
        public PlayableBehaviour behaviour;
        public double time;
    }

    internal sealed class GraphState
    {
        public bool live = true;
    }

    public struct Playable
    {
        internal PlayableNode m_Node;
        public static Playable Null => default;
        public double GetTime() => m_Node?.time ?? 0d;
    }

    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        private PlayableNode m_Node;

        /// <summary>
        /// The graph and inputCount are ignored here; Unity adds the playable to the graph with
        /// that many inputs.
        /// </summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) =>
            new ScriptPlayable<T> { m_Node = new PlayableNode { behaviour = new T() } };

        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0) =>
            new ScriptPlayable<T> { m_Node = new PlayableNode { behaviour = template == null ? new T() : template.Clone() } };

        public T GetBehaviour() => (T)m_Node.behaviour;
        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable { m_Node = playable.m_Node };
    }

    public struct PlayableGraph
    {
        internal GraphState m_State;
        public bool IsValid() => m_State != null && m_State.live;
        /// <summary>
        /// Here every valid graph counts as playing; in Unity a valid graph can be stopped or
        /// paused and then reports false.
        /// </summary>
        public bool IsPlaying() => IsValid();
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public class PlayableDirector : Behaviour
    {
        private sealed class ClipState { public TimelineClip clip; public Playable playable; public bool started, ended; }

        public PlayableAsset playableAsset;
        private readonly List<ClipState> m_Clips = new List<ClipState>();
        private double m_Time, m_Duration;

        public PlayableGraph playableGraph { get; private set; }

        public void Play(PlayableAsset asset)
        {
            playableAsset = asset;
            Play();
        }

        public void Play()
        {
            if (playableGraph.IsValid()) End();
            if (!(playableAsset is TimelineAsset timeline)) return;
            var graph = new PlayableGraph { m_State = new GraphState() };
            playableGraph = graph;
            foreach (var track in timeline.GetOutputTracks())
            {
                track.CreatePlayable(graph, gameObject);
                foreach (var clip in track.GetClips())
                    m_Clips.Add(new ClipState { clip = clip, playable = ((PlayableAsset)clip.asset).CreatePlayable(graph, gameObject) });
            }
            m_Time = 0d;
            m_Duration = timeline.duration;
        }

        private void Update()
        {
            if (!playableGraph.IsPlaying()) return;
            foreach (var s in m_Clips.ToList())
            {
                var behaviour = s.playable.m_Node?.behaviour;
                if (behaviour == null || s.ended) continue;
                if (!s.started && m_Time >= s.clip.start) { s.started = true; behaviour.OnBehaviourPlay(s.playable, default); }
                if (!s.started) continue;
                if (m_Time < s.clip.end) { s.playable.m_Node.time = m_Time - s.clip.start; behaviour.ProcessFrame(s.playable, default, null); }
                else { s.ended = true; behaviour.OnBehaviourPause(s.playable, default); }
            }
            if (m_Time >= m_Duration) End();
            m_Time += Time.deltaTime;
        }

        private void End()
        {
            foreach (var s in m_Clips.Where(s => s.started && !s.ended)) { s.ended = true; s.playable.m_Node.behaviour.OnBehaviourPause(s.playable, default); }
            playableGraph.m_State.live = false;
            foreach (var s in m_Clips) s.playable.m_Node?.behaviour.OnPlayableDestroy(s.playable);
            m_Clips.Clear();
        }
    }
}

namespace UnityEngine.Timeline
{
    using UnityEngine.Playables;

    public enum ClipCaps { None = 0 }

    public interface ITimelineClipAsset { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TrackColorAttribute : Attribute { public TrackColorAttribute(float r, float g, float b) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TrackClipTypeAttribute : Attribute { public TrackClipTypeAttribute(Type clipClass) { } }

    public class TimelineClip
    {
        public Object asset;
        public double start;
        public double duration = 1d;
        public double end => start + duration;
        public string displayName;
    }

    public abstract class TrackAsset : PlayableAsset
    {
        private readonly List<TimelineClip> m_Clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips() => m_Clips;

        public TimelineClip CreateClip<T>() where T : PlayableAsset, new()
        {
            var clip = new TimelineClip { asset = CreateInstance<T>() };
            m_Clips.Add(clip);
            OnCreateClip(clip);
            return clip;
        }

        protected virtual void OnCreateClip(TimelineClip clip) { }
        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) => Playable.Null;
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => CreateTrackMixer(graph, owner, m_Clips.Count);
    }

    public class TimelineAsset : PlayableAsset
    {
        private readonly List<TrackAsset> m_Tracks = new List<TrackAsset>();

        public double duration => m_Tracks.SelectMany(t => t.GetClips()).Select(c => c.end).DefaultIfEmpty(0d).Max();
        public T CreateTrack<T>() where T : TrackAsset, new() { var track = CreateInstance<T>(); m_Tracks.Add(track); return track; }
        public IEnumerable<TrackAsset> GetOutputTracks() => m_Tracks;
        /// <summary>
        /// Gives a null playable in this stub, while Unity's TimelineAsset builds the timeline's
        /// playable. The director here drives tracks and clips itself.
        /// </summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Null;
    }
}
