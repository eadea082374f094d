/*
 * Shows the AR first-time popup on the first Show only, and reloads the Main scene on back.
 * BackScreen picks one of two target screens from hasUnlock.
 */
using UnityEngine;

public class ARBaseScreen : UIScreenManager.UIScreen
{
    const string KEY_ARFTE = "_AR_FTE_SHOWN";

    public bool hasUnlock;
    public string regularBack = "MainMenu";
    public string unlockBack = "CategorySelectScreen";
    public UIShowScreen showScreen;

    public override void Show()
    {
        base.Show();

        // check if we need fte
        if(!PlayerPrefsUtil.GetBool(KEY_ARFTE, false))
        {
            // The flag is saved before the popup opens, so the popup never appears again even if
            // it is dismissed at once.
            PlayerPrefsUtil.SetBool(KEY_ARFTE, true);
            UIScreenManager.Instance.Show("ARFTEPopup");
        }
    }

    public override void OnBack()
    {
        base.OnBack();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
    }

    public void BackScreen()
    {
        showScreen.targetScreen = hasUnlock ? unlockBack : regularBack ;
        showScreen.ShowScreen();
    }
}
