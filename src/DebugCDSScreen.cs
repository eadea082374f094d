/*
 * Debug screen that downloads an asset bundle from the URL typed into urlInput and shows one
 * sprite from it. SetupURL copies the field into assetBundleUrl. DownloadAsssetBundle starts a
 * coroutine that waits for the cache, fetches the bundle, loads the sprite named by assetToPull
 * asynchronously and assigns it to targetImage.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections;
using UnityEngine.UI;

public class DebugCDSScreen : UIScreenManager.UIScreen {

    public string assetBundleUrl;
    public string assetToPull;

    public Image targetImage;
    public InputField urlInput;

    public override void Show()
    {
        base.Show();
    }

    public void DownloadAsssetBundle()
    {
        StartCoroutine(DoDownloadAssetBundle());
    }

    public void SetupURL()
    {
        assetBundleUrl = urlInput.text;
    }
    public IEnumerator DoDownloadAssetBundle()
    {
        while (!Caching.ready)
            yield return null;

        yield return null;

        // Version 0 lets a cached copy of the same URL at that version be reused instead of
        // downloaded again.
        WWW www = WWW.LoadFromCacheOrDownload(assetBundleUrl, 0);

        yield return www;

        if (www.error != null)
        {
            Debug.Log("Error downloading from " + assetBundleUrl + " : " + www.error);
            www.Dispose();
            yield break;
        }

        if (null != www.assetBundle)
        {
            AssetBundle bundle = www.assetBundle;

            AssetBundleRequest bundleReq = bundle.LoadAssetAsync<Sprite>(assetToPull);

            while (!bundleReq.isDone)
            {
                yield return null;
            }

            Sprite sprite = bundleReq.asset as Sprite;

            targetImage.sprite = sprite;

            // Unloading with false frees the bundle but keeps the loaded sprite usable by the
            // image.
            bundle.Unload(false);
        }
        else
        {
            Debug.Log(assetBundleUrl + " does not contain a valid assetbundle");
            www.Dispose();
            yield break;
        }

        www.Dispose();
    }    
}
