// Stands in for Unity's engine: AudioClip and AudioSource. Nothing is heard; a source plays
// for its clip's length, worked out from the time on demand.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>Seconds; settable so a scene can give a placeholder clip its length.</summary>
        public float length { get; set; }

        /// <summary>A clip of a sound file: its length from a WAV header, else one second.</summary>
        internal static AudioClip FromFile(string name, byte[] data)
        {
            int channels, rate, bits, size;
            bool wav = ReadWav(data, out channels, out rate, out bits, out size) && rate > 0 && channels > 0 && bits > 0;
            return new AudioClip { name = name, length = wav ? (float)(size / (channels * bits / 8)) / rate : 1f };
        }

        static bool ReadWav(byte[] d, out int channels, out int rate, out int bits, out int size)
        {
            channels = rate = bits = size = 0;
            if (d == null || d.Length < 12 || Tag(d, 0) != "RIFF" || Tag(d, 8) != "WAVE")
            {
                return false;
            }
            for (int i = 12; i + 8 <= d.Length;)
            {
                int length = BitConverter.ToInt32(d, i + 4);
                if (Tag(d, i) == "fmt " && i + 24 <= d.Length)
                {
                    channels = BitConverter.ToInt16(d, i + 10);
                    rate = BitConverter.ToInt32(d, i + 12);
                    bits = BitConverter.ToInt16(d, i + 22);
                }
                else if (Tag(d, i) == "data")
                {
                    size = Math.Min(length, d.Length - i - 8);
                    return true;
                }
                i += 8 + length + (length & 1);
            }
            return false;
        }

        static string Tag(byte[] d, int i) { return System.Text.Encoding.ASCII.GetString(d, i, 4); }
    }

    public class AudioSource : Behaviour
    {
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

        /// <summary>Plays the clip from its start.</summary>
        public void Play()
        {
            m_anchorPosition = 0f;
            m_anchorTime = Time.time;
            m_playing = true;
        }

        public void Stop()
        {
            m_playing = false;
            m_anchorPosition = 0f;
        }
    }
}
