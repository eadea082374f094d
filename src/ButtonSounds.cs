/*
 * Hands out button click clips from one asset loaded from Resources, reshuffling the clip array in
 * place on the first call and again after every clip of the current order has been used.
 */
using UnityEngine;

[CreateAssetMenu]
public class ButtonSounds : ScriptableObject {
    private static ButtonSounds s_instance;
    public static ButtonSounds instance
    {
        get
        {
            if (null == s_instance)
            {
                s_instance = Resources.Load<ButtonSounds>("Data/ButtonSounds");
            }
            return s_instance;
        }
    }

    public AudioClip[] buttonSounds;

    private int m_index;
    private bool m_firstShuffle;

    /// <summary>
    /// Shuffles the asset's own array. The clip that ended the last pass is saved first and, if it
    /// lands at position 0, swapped to a random later slot, so a new pass does not open with it;
    /// this check needs more than two clips.
    /// </summary>
    private void Shuffle()
    {
        m_firstShuffle = true;
        m_index = 0;

        AudioClip[] start = buttonSounds;
        AudioClip last = null;
        if (start.Length > 1)
        {
            last = start[start.Length - 1];
        }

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

    public AudioClip GetClip()
    {
        AudioClip[] set = buttonSounds;
        if (!m_firstShuffle || m_index >= set.Length)
        {
            Shuffle();
        }

        if (set.Length == 0)
        {
            return null;
        }

        return set[m_index++ % set.Length];
    }
}
