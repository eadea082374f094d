using System.Collections.Generic;
using M8;

/// <summary>
/// Streak popup characters by key: the groups added from the decks' bundles, and defaultGroup for
/// any key without one.
/// </summary>
public class StreakPopupData : SingletonBehaviour<StreakPopupData>
{
    [System.Serializable]
    public class PopupGroup
    {
        public string deckId;
        public CharadesPopupChar.PopupCharInfo[] happyPopups = new CharadesPopupChar.PopupCharInfo[0];
        public CharadesPopupChar.PopupCharInfo[] sadPopups = new CharadesPopupChar.PopupCharInfo[0];
    }

    public PopupGroup defaultGroup;

    private Dictionary<string, PopupGroup> m_entries = new Dictionary<string, PopupGroup>();

    /// <summary>
    /// Keyed by the group's deckId; replaces an earlier group of that key.
    /// </summary>
    public void AddEntry(PopupGroup group)
    {
        m_entries[group.deckId] = group;
    }

    public PopupGroup GetEntryByKey(string key)
    {
        PopupGroup group;
        if (!string.IsNullOrEmpty(key) && m_entries.TryGetValue(key, out group))
        {
            return group;
        }
        return defaultGroup;
    }

    public bool ContainsEntryKey(string key)
    {
        return !string.IsNullOrEmpty(key) && m_entries.ContainsKey(key);
    }
}
