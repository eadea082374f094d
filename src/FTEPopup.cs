using UnityEngine;

/// <summary>
/// How-to-play popup before a round of the chosen deck; with isFTE set it also shows the first-time
/// tips. Init sets it up once shown.
/// </summary>
public class FTEPopup : UITransitionScreen
{
    public bool isFTE;
    public PickCategoryButton tileSetter;
    public GameObject[] fteObjects;

    public void Init()
    {
        tileSetter.file = GameCore.instance.GetCategoryAsset();
        tileSetter.Init();

        for (int i = 0; i < fteObjects.Length; i++)
        {
            fteObjects[i].SetActive(isFTE);
        }

        TransitionIn();
    }
}
