// Stands in for Unity's engine: legacy Animation with named states, AnimationClip and Animator.
// Nothing is posed; a state's time is worked out on demand from the game time since it played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        /// <summary>Seconds; the scene sets it.</summary>
        public float length;
    }

    /// <summary>
    /// A clip's playback in an Animation. While enabled, time runs at speed with the Animation's
    /// clock; the state stops and rewinds when it reaches its end, as a clip that does not loop does in Unity.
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

        public float length { get { return clip != null ? clip.length : 0f; } }

        public float time
        {
            get
            {
                if (!m_enabled)
                {
                    return m_time;
                }
                float t = m_time + (float)(m_owner.clock - m_anchor) * m_speed;
                if ((m_speed > 0f && t >= length) || (m_speed < 0f && t <= 0f))
                {
                    Stop();
                    return 0f;
                }
                return t;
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

    /// <summary>Plays its clip when enabled, unless a state is playing already.</summary>
    public sealed class Animation : Behaviour
    {
        List<AnimationState> m_states = new List<AnimationState>();
        AnimationClip m_clip;
        double m_clockBase;
        double m_clockAnchor = double.NaN;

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

        /// <summary>Would pose the object at the states' current times; there are no poses here.</summary>
        public void Sample() { }

        void OnEnable()
        {
            m_clockAnchor = Time.time;
            if (!isPlaying)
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

    /// <summary>There is no state machine to run, so the parameters set on it go nowhere.</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;

        public void SetInteger(string name, int value) { }
    }
}
