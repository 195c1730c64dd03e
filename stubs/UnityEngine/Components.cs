// Stand-in for UnityEngine colliders, audio, particles, legacy animation, ScriptableObject: settings plus a play state on Time.time.
using System.Collections.Generic;
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        private bool _playing;
        private float _startTime;

        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }
        /// <summary>
        /// The value is stored as given, with no clamping; Unity clamps AudioSource.volume to the
        /// range 0 to 1.
        /// </summary>
        public float volume { get; set; } = 1f;

        // Playing until Stop, or until the clip's length has passed on the game clock (unless looping).
        public bool isPlaying
        {
            get { return _playing && clip != null && (loop || Time.time - _startTime < clip.length); }
        }

        public void Play() { _playing = true; _startTime = Time.time; }
        public void Stop() { _playing = false; }
    }

    public class ParticleSystem : Component
    {
        private bool _playing;
        private float _startTime;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; }
        public Color startColor { get; set; } = Color.white;

        // Playing until Stop, or until duration has passed on the game clock (unless looping).
        public bool isPlaying
        {
            get { return _playing && (loop || Time.time - _startTime < duration); }
        }

        public void Play() { _playing = true; _startTime = Time.time; }
        public void Stop() { _playing = false; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class AnimationState
    {
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float time { get; set; }
        internal float startTime;
        internal bool playing;
    }

    public class Animation : Behaviour
    {
        private List<AnimationState> _states = new List<AnimationState>();
        private Queue<AnimationState> _queue = new Queue<AnimationState>();

        // A copy made by Instantiate gets its own states, none of them playing.
        internal override void OnCloned()
        {
            _states = _states.ConvertAll(s => new AnimationState { name = s.name, clip = s.clip });
            _queue = new Queue<AnimationState>();
        }

        // The default clip; it is also reachable under its own name.
        public AnimationClip clip { get; set; }

        public AnimationState this[string name] { get { return Find(name); } }

        public void AddClip(AnimationClip clip, string newName)
        {
            var state = Find(newName);
            if (state == null) _states.Add(state = new AnimationState { name = newName });
            state.clip = clip;
        }

        public bool isPlaying
        {
            get { Advance(); return _states.Exists(s => s.playing); }
        }

        public bool IsPlaying(string name)
        {
            Advance();
            var state = Find(name);
            return state != null && state.playing;
        }

        public bool Play()
        {
            return clip != null && Play(clip.name ?? "");
        }

        public bool Play(string animation)
        {
            var state = Find(animation);
            if (state == null) return false;
            foreach (var s in _states) s.playing = false;
            _queue.Clear();
            Start(state);
            return true;
        }

        public AnimationState PlayQueued(string animation)
        {
            var state = Find(animation);
            if (state == null) return null;
            Advance();
            if (_states.Exists(s => s.playing)) _queue.Enqueue(state);
            else Start(state);
            return state;
        }

        public void Stop()
        {
            foreach (var s in _states) { s.playing = false; s.time = 0f; }
            _queue.Clear();
        }

        public void Stop(string name)
        {
            var state = Find(name);
            if (state != null) { state.playing = false; state.time = 0f; }
        }

        public void Rewind()
        {
            foreach (var s in _states) { s.time = 0f; s.startTime = Time.time; }
        }

        private AnimationState Find(string name)
        {
            var state = _states.Find(s => s.name == name);
            if (state == null && clip != null && clip.name == name)
                _states.Add(state = new AnimationState { name = name, clip = clip });
            return state;
        }

        private static void Start(AnimationState state)
        {
            state.playing = true;
            state.time = 0f;
            state.startTime = Time.time;
        }

        // Ends states whose clip length has passed and starts the next queued one.
        private void Advance()
        {
            foreach (var s in _states)
            {
                if (!s.playing) continue;
                s.time = Time.time - s.startTime;
                if (s.time < s.length) continue;
                s.playing = false;
                if (_queue.Count > 0)
                {
                    var next = _queue.Dequeue();
                    next.playing = true;
                    next.startTime = s.startTime + s.length;
                    next.time = Time.time - next.startTime;
                }
            }
        }
    }

    /// <summary>
    /// There is no CreateInstance here, unlike Unity, where ScriptableObject.CreateInstance is how
    /// one is made.
    /// </summary>
    public class ScriptableObject : Object
    {
    }
}
