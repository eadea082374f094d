using UnityEngine;
using M8;

public class MainMenu : UIScreenManager.UIScreen
{
	public override void Show()
    {
        base.Show();

        // Keeps the device awake so the lock screen doesn't cut off music.
        Screen.sleepTimeout = SleepTimeout.NeverSleep; // So music won't be cut off when device locks

        Application.targetFrameRate = 60;

        // If user hasn't play for the first time, then send to the part where they play a round
        if ( !GameCore.instance.isFTEFinished )
        {
            UIScreenManager.Instance.Show("FTEIntro");
            return;
        }

        // The flag is cleared so the deck picker opens once per unlock.
        if (GameCore.instance.didARUnlock)
        {
            GameCore.instance.didARUnlock = false;
            UIScreenManager.Instance.Show("CategorySelectScreen");
        }

        // Clear push notifications badge
        PushBehaviour pushBehaviour = FindObjectOfType<PushBehaviour>();

        if (pushBehaviour != null)
        {
            pushBehaviour.ClearBadgeCount();
        }
    }

    public void DoVersusMode()
    {
        GameCore.instance.isVersusMode = true;
    }

    public void DoSingleMode()
    {
        GameCore.instance.isVersusMode = false;
    }
}
