/*
 * Screen whose Show starts a coroutine that waits one frame and then ends without further work.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class DownloadDataScreen : UIScreenManager.UIScreen {

    public override void Show()
    {
        base.Show();

        StartCoroutine(WaitForServerCheck());
    }

    IEnumerator WaitForServerCheck()
    {
        yield return null;
    }
}
