using UnityEngine;

/// <summary>
/// Shows targetScreen; a button calls ShowScreen.
/// </summary>
public class UIShowScreen : MonoBehaviour
{
    public string targetScreen;

    public void ShowScreen()
    {
        UIScreenManager.Instance.Show(targetScreen);
    }
}
