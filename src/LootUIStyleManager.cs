using UnityEngine;
using M8;

/// <summary>
/// The loot screen's styles by key: sprite or font, colour and outline or shadow addons, whose
/// colour is that of another style.
/// </summary>
public class LootUIStyleManager : SingletonBehaviour<LootUIStyleManager>
{
    public enum LootUIStyleAddonType
    {
        Outline,
        Shadow
    }

    [System.Serializable]
    public class LootUIStyleAddon
    {
        public LootUIStyleAddonType type;
        public Vector2 offset;
        public string lootUIStyleKey;
    }

    [System.Serializable]
    public class LootUIStyle
    {
        public string key;
        public Sprite spriteImage;
        public Font textFont;
        public Color color;
        public LootUIStyleAddon[] addons;
    }

    public LootUIStyle[] styles;

    /// <summary>
    /// The style of that key, or null.
    /// </summary>
    public LootUIStyle GetStyleByKey(string key)
    {
        for (int i = 0; i < styles.Length; i++)
        {
            if (styles[i].key == key)
            {
                return styles[i];
            }
        }
        return null;
    }
}
