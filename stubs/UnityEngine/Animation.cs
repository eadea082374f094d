// Stands in for Unity's engine: legacy Animation with named states, AnimationClip and Animator.
// Nothing is posed; a state's time is worked out on demand from the game time since it played.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class AnimationClip : Object
    {
        /// <summary>Seconds; the scene sets it.</summary>
        public float length;
        public WrapMode wrapMode;
    }

    /// <summary>
    /// A clip's playback in an Animation. While enabled, time runs at speed with the Animation's
    /// clock; a state that does not loop stops and rewinds when it reaches its end, as in Unity.
    /// </summary>
    [Serializable]
    public sealed class AnimationState
    {
        internal Animation m_owner;
        float m_time;
        double m_anchor;
        bool m_enabled;
        float m_speed = 1f;

        public AnimationClip clip;
        public string name;
        public float weight;
        public WrapMode wrapMode;

        public float length { get { return clip != null ? clip.length : 0f; } }

        WrapMode wrap
        {
            get
            {
                WrapMode w = wrapMode != WrapMode.Default ? wrapMode : (clip != null ? clip.wrapMode : WrapMode.Default);
                w = w != WrapMode.Default ? w : m_owner.wrapMode;
                return w == WrapMode.Default ? WrapMode.Once : w;
            }
        }

        public float time
        {
            get
            {
                if (!m_enabled)
                {
                    return m_time;
                }
                float t = m_time + (float)(m_owner.clock - m_anchor) * m_speed;
                if (wrap == WrapMode.Once && ((m_speed > 0f && t >= length) || (m_speed < 0f && t <= 0f)))
                {
                    Stop();
                    return 0f;
                }
                return wrap == WrapMode.ClampForever ? Mathf.Clamp(t, 0f, length) : t;
            }
            set
            {
                m_time = value;
                m_anchor = m_owner.clock;
            }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        public float speed
        {
            get { return m_speed; }
            set
            {
                time = time;
                m_speed = value;
            }
        }

        public bool enabled
        {
            get
            {
                float t = time;
                return m_enabled;
            }
            set
            {
                time = time;
                m_enabled = value;
            }
        }

        internal void Stop()
        {
            m_enabled = false;
            m_time = 0f;
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_states = new List<AnimationState>();
        AnimationClip m_clip;
        double m_clockBase;
        double m_clockAnchor = double.NaN;

        public bool playAutomatically = true;
        public WrapMode wrapMode;

        /// <summary>Game time that runs while the component is active and enabled.</summary>
        internal double clock { get { return m_clockBase + (double.IsNaN(m_clockAnchor) ? 0.0 : Time.time - m_clockAnchor); } }

        /// <summary>The default clip; setting it adds its state (named after it) if missing.</summary>
        public AnimationClip clip
        {
            get { return m_clip; }
            set
            {
                m_clip = value;
                if (value != null && this[value.name] == null)
                {
                    AddClip(value, value.name);
                }
            }
        }

        public AnimationState this[string name] { get { return m_states.Find(s => s.name == name); } }

        public bool isPlaying { get { return m_states.Exists(s => s.enabled); } }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        public int GetClipCount() { return m_states.Count; }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = this[name];
            return s != null ? s.clip : null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_states.RemoveAll(s => s.name == newName);
            m_states.Add(new AnimationState { m_owner = this, clip = clip, name = newName });
        }

        public bool Play() { return m_clip != null && Play(m_clip.name); }

        /// <summary>Stops the other states and plays this one from where it is (a stopped state is at 0).</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null || !gameObject.activeInHierarchy)
            {
                return false;
            }
            foreach (AnimationState s in m_states)
            {
                if (s != state)
                {
                    s.Stop();
                }
            }
            state.enabled = true;
            state.weight = 1f;
            return true;
        }

        public void Stop() { m_states.ForEach(s => s.Stop()); }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s != null)
            {
                s.Stop();
            }
        }

        /// <summary>Would pose the object at the states' current times; there are no poses here.</summary>
        public void Sample() { }

        public IEnumerator GetEnumerator() { return m_states.GetEnumerator(); }

        void OnEnable()
        {
            m_clockAnchor = Time.time;
            if (playAutomatically && !isPlaying)
            {
                Play();
            }
        }

        void OnDisable()
        {
            m_clockBase = clock;
            m_clockAnchor = double.NaN;
        }
    }

    public class RuntimeAnimatorController : Object { }

    /// <summary>Keeps the parameters set on it; there is no state machine to run.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> m_parameters = new Dictionary<string, int>();

        public RuntimeAnimatorController runtimeAnimatorController;

        public void SetInteger(string name, int value) { m_parameters[name] = value; }

        public int GetInteger(string name)
        {
            int v;
            return m_parameters.TryGetValue(name, out v) ? v : 0;
        }
    }
}
