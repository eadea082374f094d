/*
 * Wipes all PlayerPrefs and reseeds the first-time-experience keys to imitate either an earlier
 * user or a brand-new one, then has GameCore recheck FTE status.
 */
using UnityEngine;

public class DebugFTEVars : MonoBehaviour 
{
	public void SetAsPreVersion3User()
	{
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

		PlayerPrefsUtil.SetInt("_NUM_GAMES_ENDED", 1);
        PlayerPrefsUtil.SetBool("FTE", true);
        PlayerPrefsUtil.SetBool("_FTE_KEY", false);

		GameCore.instance._DEBUG_CheckFTEStatus();
	}

	public void SetAsNewPostVersion3User()
	{
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

        PlayerPrefsUtil.SetBool("_FTE_KEY", false);
        PlayerPrefsUtil.SetBool("FTE", false);
        PlayerPrefsUtil.SetInt("_NUM_GAMES_ENDED", 0);

		GameCore.instance._DEBUG_CheckFTEStatus();
	}
}
