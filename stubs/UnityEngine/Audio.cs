// Stands in for Unity's engine: AudioClip and AudioSource. Nothing is heard: each clip that starts
// is printed at the end of its frame, and a source plays for its clip's length, worked out from the
// time on demand.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NAudio.Wave;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>Seconds; settable so a scene can give a placeholder clip its length.</summary>
        public float length { get; set; }

        /// <summary>A clip of a sound file: its length read from a WAV file by NAudio, else one second.</summary>
        internal static AudioClip FromFile(string name, byte[] data)
        {
            float length = 1f;
            try
            {
                using (WaveFileReader wav = new WaveFileReader(new MemoryStream(data)))
                {
                    length = (float)wav.TotalTime.TotalSeconds;
                }
            }
            catch (Exception e) when (e is FormatException || e is EndOfStreamException)
            {
            }
            return new AudioClip { name = name, length = length };
        }
    }

    public class AudioSource : Behaviour
    {
        internal static readonly List<KeyValuePair<AudioSource, AudioClip>> s_started = new List<KeyValuePair<AudioSource, AudioClip>>();

        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        float m_volume = 1f;
        float m_pitch = 1f;
        bool m_playing;
        double m_anchorTime;
        float m_anchorPosition;

        public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }

        public float pitch
        {
            get { return m_pitch; }
            set
            {
                m_anchorPosition = position;
                m_anchorTime = Time.time;
                m_pitch = value;
            }
        }

        /// <summary>The playback position in the clip, in seconds.</summary>
        public float time
        {
            get
            {
                float pos = position;
                return clip != null && loop && clip.length > 0f ? pos % clip.length : Math.Min(pos, clip != null ? clip.length : 0f);
            }
        }

        public bool isPlaying { get { return isActiveAndEnabled && m_playing && clip != null && (loop || position < clip.length); } }

        float position { get { return m_playing ? m_anchorPosition + (float)(Time.time - m_anchorTime) * m_pitch : m_anchorPosition; } }

        void OnEnable()
        {
            if (playOnAwake && clip != null)
            {
                Play();
            }
        }

        void OnDisable() { Stop(); }

        /// <summary>Plays the clip from its start; it is printed at the end of the frame.</summary>
        public void Play()
        {
            if (clip != null)
                s_started.Add(new KeyValuePair<AudioSource, AudioClip>(this, clip));
            m_anchorPosition = 0f;
            m_anchorTime = Time.time;
            m_playing = true;
        }

        public void Stop()
        {
            m_playing = false;
            m_anchorPosition = 0f;
        }

        /// <summary>Prints each clip started this frame, with the volume and pitch the game has set by its end.</summary>
        internal static void PrintStarted()
        {
            foreach (KeyValuePair<AudioSource, AudioClip> started in s_started)
            {
                EngineHost.output("Sound: " + started.Value.name + ", volume " + started.Key.m_volume.ToString("0.##", CultureInfo.InvariantCulture)
                    + ", pitch " + started.Key.m_pitch.ToString("0.##", CultureInfo.InvariantCulture));
            }
            s_started.Clear();
        }
    }
}
