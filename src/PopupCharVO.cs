/*
 * Builds a popup character description from a parsed JSON dictionary: two colors and four lists of
 * streak entries, happy and sad plus their score variants, where each entry holds a sprite name
 * and a list of sound names. InitFromJSONObject recreates all four lists, so calling it again
 * replaces their earlier contents.
 */
using System.Collections.Generic;

using UnityEngine;

using MiniJSON;

public class PopupCharVO
{
    public List<StreakInfoVO> happyChars;
    public List<StreakInfoVO> sadChars;
    public Color backgroundColor;
    public Color matchReviewColor;

    //scores
    public List<StreakInfoVO> happyCharsScore;
    public List<StreakInfoVO> sadCharsScore;

    public void InitFromJSONObject(Dictionary<string, object> fieldsData)
    {
        happyChars = new List<StreakInfoVO>();
        sadChars = new List<StreakInfoVO>();

        happyCharsScore = new List<StreakInfoVO>();
        sadCharsScore = new List<StreakInfoVO>();

        if (fieldsData.ContainsKey("backgroundColor"))
        {
            string hexColor = fieldsData["backgroundColor"].ToString();
            // A missing key leaves the color as it was, all zeros on a new object.
            ColorUtility.TryParseHtmlString(hexColor, out backgroundColor);
        }

        if (fieldsData.ContainsKey("matchreviewColor"))
        {
            string hexColor = fieldsData["matchreviewColor"].ToString();
            ColorUtility.TryParseHtmlString(hexColor, out matchReviewColor);
        }

        // These four keys are read with the indexer, so each must be present or a
        // KeyNotFoundException is thrown; a value that is not a list becomes null and that list
        // stays empty.
        List<object> happyData = fieldsData["happy"] as List<object>;
        if (happyData != null)
        {
            for (int i = 0; i < happyData.Count; i++)
            {
                // An element that is not an object casts to null; StreakInfoVO then returns early,
                // so the list still gets an entry with no sprite and no sounds.
                Dictionary<string, object> streakData = happyData[i] as Dictionary<string, object>;
                StreakInfoVO streak = new StreakInfoVO();
                streak.InitFromJSONObject(streakData);
                happyChars.Add(streak);
            }
        }

        List<object> sadData = fieldsData["sad"] as List<object>;
        if (sadData != null)
        {
            for (int i = 0; i < sadData.Count; i++)
            {
                Dictionary<string, object> streakData = sadData[i] as Dictionary<string, object>;
                StreakInfoVO streak = new StreakInfoVO();
                streak.InitFromJSONObject(streakData);
                sadChars.Add(streak);
            }
        }

        sadData = fieldsData["sadScore"] as List<object>;
        if (sadData != null)
        {
            for (int i = 0; i < sadData.Count; i++)
            {
                Dictionary<string, object> streakData = sadData[i] as Dictionary<string, object>;
                StreakInfoVO streak = new StreakInfoVO();
                streak.InitFromJSONObject(streakData);
                sadCharsScore.Add(streak);
            }
        }

        happyData = fieldsData["happyScore"] as List<object>;
        if (happyData != null)
        {
            for (int i = 0; i < happyData.Count; i++)
            {
                Dictionary<string, object> streakData = happyData[i] as Dictionary<string, object>;
                StreakInfoVO streak = new StreakInfoVO();
                streak.InitFromJSONObject(streakData);
                happyCharsScore.Add(streak);
            }
        }
    }

    public class StreakInfoVO
    {
        public string sprite { get; private set; }
        /// <summary>
        /// Created with the object; InitFromJSONObject appends to it rather than replacing it.
        /// </summary>
        public List<string> audioClips = new List<string>();

        public void InitFromJSONObject(Dictionary<string, object> fieldsData)
        {
            if (fieldsData == null)
            {
                return;
            }

            if (fieldsData.ContainsKey("sprite"))
            {
                // Any value type is kept as its ToString text.
                sprite = fieldsData["sprite"].ToString();
            }

            if (fieldsData.ContainsKey("sounds"))
            {
                List<object> sounds = fieldsData["sounds"] as List<object>;
                for (int i = 0; i < sounds.Count; i++)
                {
                    audioClips.Add(sounds[i].ToString());
                }
            }
        }

    }
}
