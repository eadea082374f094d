using UnityEngine;

[CreateAssetMenu]
public class AnnouncerData : ScriptableObject
{
    [System.Serializable]
    public class StreakAudioClips
    {
        /// <summary>
        /// The serialized array itself is shuffled in place and keeps its new order between calls.
        /// </summary>
        public AudioClip[] clips;

        private AudioClip[] m_shuffledClips;
        private int m_index;
        private bool m_firstShuffle;

        /// <summary>
        /// Gets a random clip out of the list, shuffling the list if needed. Guarantees the same sound will not be played twice when shuffled and not the first sound of the new list.
        /// </summary>
        public AudioClip GetRandomClip()
        {

            // Reshuffles on first use and each time every clip has been played once. An empty
            // array returns null.
            if (!m_firstShuffle || m_index >= clips.Length)
            {
                Shuffle();
            }

            if (clips.Length == 0)
            {
                return null;
            }
            else
            {
                return clips[m_index++];
            }

        }

        private void Shuffle()
        {
            m_firstShuffle = true;
            m_index = 0;

            AudioClip[] start = clips;
            AudioClip last = null;
            if (start.Length > 1)
            {
                last = start[start.Length - 1];
            }

            // Fisher-Yates shuffle: each position i swaps with a random index from 0 to i
            // inclusive.
            for (int i = start.Length - 1; i > 0; i--)
            {
                int rnd = Random.Range(0, i + 1);
                AudioClip temp = start[i];
                start[i] = start[rnd];
                start[rnd] = temp;
            }

            //make sure the first two different items do not repeat the last item of the previous shuffle
            if (start.Length > 2 && last == start[0])
            {
                int rndIndex = Random.Range(1, start.Length);
                start[0] = start[rndIndex];
                start[rndIndex] = last;
            }
        }
    }

    public StreakAudioClips[] positiveClips;
    public StreakAudioClips[] negativeClips;

    public StreakAudioClips tenSecond;
    public StreakAudioClips thirtySecond;
    public StreakAudioClips countdown;
    public StreakAudioClips forehead;

    public StreakAudioClips gameStart;

    public StreakAudioClips acceptSound;
    public StreakAudioClips passSound;

    public StreakAudioClips idleSound;

    //outer clips are sets of sounds based on streak
    //inner clips are set of random sounds within the streak
    public AudioClip GetClipForStreak(int index)
    {
        StreakAudioClips[] set = (index >= 0) ? positiveClips : negativeClips;        

        int abs = Mathf.Abs(index);

        int arrayIndex = abs - 1;

        arrayIndex = Mathf.Clamp(arrayIndex, 0, set.Length - 1);

        StreakAudioClips clips = set[arrayIndex];

        return clips.GetRandomClip();
    }

    public AudioClip GetIdleSound()
    {
        return GetClipForAudioSet(idleSound);
    }
    public AudioClip GetPassSound()
    {
        return GetClipForAudioSet(passSound);
    }
    public AudioClip GetAcceptSound()
    {
        return GetClipForAudioSet(acceptSound);
    }
    public AudioClip GetTenSecond()
    {
        return GetClipForAudioSet(tenSecond);
    }
    public AudioClip GetThirtySecond()
    {
        return GetClipForAudioSet(thirtySecond);
    }
    public AudioClip GetCountdown()
    {
        return GetClipForAudioSet(countdown);
    }
    public AudioClip GetForehead()
    {
        return GetClipForAudioSet(forehead);
    }
    public AudioClip GetGameStart()
    {
        return GetClipForAudioSet(gameStart);
    }

    /// <summary>
    /// An unassigned set yields null rather than throwing.
    /// </summary>
    private AudioClip GetClipForAudioSet(StreakAudioClips set)
    {
        if (set == null)
        {
            return null;
        }
        return set.GetRandomClip();
    }

}
