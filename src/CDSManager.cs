/*
 * Syncs deck data from a content delivery service and keeps the asset bundles the decks use.
 * CheckServerForDecks picks the sync URL, either an initial one or the next sync URL stored from
 * the last reply, then CheckURLForDecks reads each page, adds, updates, unlocks, locks or removes
 * decks through DeckManager and follows the next page URL in a new coroutine.
 * DoDownloadAssetBundle loads bundles by URL and version, tracking in-flight requests so that only
 * the newest version per URL is kept. Loaded bundles stay in a URL-keyed dictionary until
 * unloaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using MiniJSON;

public class CDSManager : M8.SingletonBehaviour<CDSManager>
{
#region variables
	/// <summary>
	/// In-flight bundle requests keyed by URL, each with the version it asked for. A newer request
	/// for the same URL replaces the entry, and the older coroutine then finds its own entry gone
	/// and drops its result.
	/// </summary>
	private Dictionary<string, WWWVersionCall> m_currentDownloads = new Dictionary<string, WWWVersionCall>();
	/// <summary>
	/// Bundles that finished loading, keyed by URL; entries leave only through the unload methods
	/// or a new download of the same URL.
	/// </summary>
	private Dictionary<string, AssetBundle> m_assetBundles = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// Set by GetSyncURL when an initial sync is requested, and cleared once the first parsable
    /// reply arrives, just before the stored decks are reset; later pages never see it set.
    /// </summary>
    private bool m_doResetDB;

    /// <summary>
    /// isFirstCall uses this string as a PlayerPrefs key; until it is stored as true on a device,
    /// the next sync is forced to be initial and version locking is switched on.
    /// </summary>
    private string m_currentResetVersion = "_CDS_RESET_6.1";   //CHANGE ME EACH TIME YOU NEED TO RESET ALL CDS DATA

    /// <summary>
    /// Stays on across every page of the sync that set it and is cleared when a page arrives
    /// without a next page URL.
    /// </summary>
    private bool m_doVersionLocks = false;  //set to true when there is a reset, lock all decks that flag sthis
#endregion

#region events
    public delegate void DownloadHandler();
    public event DownloadHandler OnDownloadStartEvent;

    public delegate void DownloadNumberHandler(int num);
    public event DownloadNumberHandler OnDownloadNumEvent;

    public delegate void DownloadStringHandler(string id);
    public event DownloadStringHandler OnAssetBundleDownloaded;

    public event DownloadStringHandler OnDeckUpdated;
#endregion

#region public methods
	/// <summary>
	/// Pairs a request with its version; the instance itself is compared later to tell whether a
	/// newer request took over its URL.
	/// </summary>
	private class WWWVersionCall
	{
		public WWW www;
		public int version;

		public WWWVersionCall(WWW p_www, int p_version)
		{
			www = p_www;
			version = p_version;	
		}
	}
#endregion

#region contentful
    public IEnumerator CheckServerForDecks()
    {
        yield return null;  //hacky way to let isFirstCall be evaluated.  Quick coding

        // GetSyncURL has to run before the page coroutine starts, because it sets m_doResetDB,
        // which the first page reply reads.
        string syncURL = GetSyncURL();

        StartCoroutine(CheckURLForDecks(syncURL));
    }

    private IEnumerator CheckURLForDecks(string p_url)
    {
        yield return null;  //hacky way to let isFirstCall be evaluated.  Quick coding

        string syncURL = p_url;
        WWW www = new WWW(syncURL);
        while (!www.isDone) { yield return null; }

        // Only the part before '?' is logged, so the query string stays out of the log.
        Debug.Log("getting data from: " + syncURL.Split('?')[0]);

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("www error: " + www.error);
            www.Dispose();

            // An error while the device reports a network sets the first-call flag again, so the
            // next sync starts over; with no network the flag stays false and the stored next sync
            // URL is tried again.
            if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ||
                Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                PlayerPrefsUtil.SetBool("_CDSFirstCall", true); //need to reset
            }
        }
        else
        {
            if (OnDownloadStartEvent != null)
            {
                OnDownloadStartEvent();
            }

            //Decode text here
            string unidecodedText = UnidecodeSharpFork.Unidecoder.UnidecodeJSON(www.text);
            www.Dispose();

            Debug.Log("Get server data: " + unidecodedText);

            Dictionary<string, object> jsonObj = Json.Deserialize(unidecodedText) as Dictionary<string, object>;

            // An unparsable response stores no next sync URL and keeps the stored decks, so the next
            // sync repeats this request, an initial one again.
            if (jsonObj == null)
            {
                PlayerPrefsUtil.SetBool("_CDSFirstCall", m_doResetDB);
                yield break;
            }

            // The reset happens only after an initial sync reply has been read, so a failed or
            // unparsable one leaves the stored decks in place.
            if (m_doResetDB)
            {
                m_doResetDB = false;
                DeckManager.instance.ResetDatabase();
            }

            if (jsonObj.ContainsKey("items"))
            {
                List<object> items = jsonObj["items"] as List<object>;

                // Items are handled in two passes: the first builds every entry, counts decks
                // whose bundle needs an update and removes deleted decks, so OnDownloadNumEvent
                // gets the count before any deck is added or updated.
                DeckDataVO[] deckDataVos = new DeckDataVO[items.Count];

                int numDecksNeedUpdating = 0;

                for (int i = 0; i < items.Count; i++)
                {
                    Dictionary<string, object> jsonItem = items[i] as Dictionary<string, object>;

                    DeckDataVO deckObj = new DeckDataVO();
                    deckObj.InitFromJSONObject(jsonItem);

                    deckDataVos[i] = deckObj;

                    if (deckObj.AssetBundleNeedsUpdate())
                    {
                        numDecksNeedUpdating++;
                    }

                    if (deckObj.sys.type == "DeletedEntry")
                    {
                        // Deletion entries carry only the service id, so the deck is found through
                        // the mapping saved by SetDeckIdForContentfulId in an earlier sync; an
                        // unknown id gives an empty string.
                        string deckId = GetDeckIdForContentfulId(deckObj.sys.id);
                        DeckManager.instance.RemoveDeck(deckId);
                    }
                }

                if (OnDownloadNumEvent != null)
                {
                    OnDownloadNumEvent(numDecksNeedUpdating);
                }


                for (int i = 0; i < deckDataVos.Length; i++)
                {
                    DeckDataVO deckObj = deckDataVos[i];

                    if (deckObj.sys.type == "DeletedEntry")
                    {
                        //skip deletions we did them above on the inital pass
                        continue;
                    }

                    SetDeckIdForContentfulId(deckObj.sys.id, deckObj.fields.deckId);

                    // Free by default, Loot when lootSystem is set, and IAP overrides both only
                    // when isIAP is set with a non-empty storeId; for example lootSystem true,
                    // isIAP true and an empty storeId stays Loot.
                    string deckType = "Free";

                    if (deckObj.fields.lootSystem == true)
                    {
                        deckType = "Loot";
                    }

                    if (deckObj.fields.isIAP && !string.IsNullOrEmpty(deckObj.fields.storeId))
                    {
                        deckType = "IAP";
                    }

                    DeckSpotlightManager.instance.AddSpotlight(deckObj.fields.deckId, deckObj.fields.startDateTime, deckObj.fields.endDateTime);

                    //if this deck does not exist add it with generic data
                    if (!DeckManager.instance.doesDeckExist(deckObj.fields.deckId))
                    {
                        // AddDeckData and UpdateDeckData take the fields in different orders, so
                        // match each argument list against its own method when changing either.
                        DeckManager.instance.AddDeckData(
                            deckObj.fields.deckId,
                            deckObj.fields.analyticsId,
                            deckObj.fields.deckName,
                            deckObj.fields.description,
                            deckType,
                            deckObj.fields.musicVolumeOverride,
                            deckObj.fields.roundTimeOverride,
                            deckObj.fields.storeId,
                            string.Empty,   //android id
                            string.Empty,   //iOS id
                            deckObj.fields.isLeet,
                            string.Empty,   //iconURL
                            string.Empty,   //name label text
                            deckObj.fields.assetBundle_Android,
                            deckObj.fields.words,
                            deckObj.fields.releaseFlag,
                            deckObj.fields.isAdult,
							
                            deckObj.fields.unlockCode,
                            deckObj.fields.adURL,
                            deckObj.fields.adStartDate,
                            deckObj.fields.adEndDate
                        );
                    }
                    else //update existing deck
                    {
                        DeckManager.instance.UpdateDeckData(
                            deckObj.fields.deckId,
                            deckType,
                            deckObj.fields.description,
                            deckObj.fields.deckName,
                            deckObj.fields.isLeet,
                            deckObj.fields.musicVolumeOverride,
                            deckObj.fields.storeId,
                            string.Empty,   //android id
                            deckObj.fields.roundTimeOverride,
                            deckObj.fields.words,
                            deckObj.fields.analyticsId,
                            string.Empty,   //name label text
                            string.Empty,   //name label text
                            deckObj.fields.assetBundle_Android,
                            string.Empty,   //iconuUrl
                            deckObj.fields.releaseFlag,
                            deckObj.fields.isAdult,
							
                            deckObj.fields.unlockCode,
                            deckObj.fields.adURL,
                            deckObj.fields.adStartDate,
                            deckObj.fields.adEndDate
                        );

                        // Only decks that already existed raise OnDeckUpdated.
                        if (OnDeckUpdated != null)
                            OnDeckUpdated(deckObj.fields.deckId);
                    }

                    //NOW VERSION STUFF
                    int assetBundleVersion = deckObj.GetAssetBundleVersion();
                    // When the bundle needs an update the version goes up by one (stored 3 becomes
                    // 4) and the bundle loaded under that URL is dropped from memory.
                    if (deckObj.AssetBundleNeedsUpdate())
                    {
                        assetBundleVersion++;
                        UnloadAndRemoveAssetBundle(deckObj.fields.assetBundle_Android); // else the old version still loaded is used
                    }

                    // if a deck is not leet, not hidden, and it is on the free type, unlock it
                    if ((deckType == "Free") && (!deckObj.fields.isHidden) && (!deckObj.fields.isAdult))
                    {
                        // The actual test is Free type, not hidden and not adult; every sync
                        // unlocks such decks again.
                        DeckManager.instance.UnlockDeck(deckObj.fields.deckId);
                    }
                    
                    //if doLockOnNewVersion is set to true, lock the deck.
                    if (deckObj.fields.doLockOnNewVersion && m_doVersionLocks)
                    {
                        // Locking happens only during a reset-triggered sync, since only
                        // isFirstCall turns m_doVersionLocks on.
                        DeckManager.instance.LockDeck(deckObj.fields.deckId);
                    }

                    deckObj.SetLastUpdatedTicks(deckObj.fields.modDateDateTime.Ticks);
                    deckObj.SetAssetBundleVersion(assetBundleVersion);

                    // Now un-check the decks overridesLoaded.                  
                    CharadesSetData setData = DeckManager.instance.GetDeckByName(deckObj.fields.deckId);
                    if (setData != null)
                    {
                        setData.overridesLoaded = false;
                    }

                    // One deck is processed per frame to spread the work over several frames.
                    yield return new WaitForEndOfFrame();
                }
            }

            if (jsonObj.ContainsKey("nextPageUrl"))
            {
                // The next page runs in its own coroutine while this one finishes; m_doResetDB is
                // already false by then, so the reset happens once per sync.
                string nextPageUrl = jsonObj["nextPageUrl"].ToString();
                StartCoroutine(CheckURLForDecks(nextPageUrl + "&access_token=YOUR_CONTENTFUL_ACCESS_TOKEN"));
            }
            else
            {
                m_doVersionLocks = false;
            }

            if (jsonObj.ContainsKey("nextSyncUrl"))
            {
                string nextSyncUrl = jsonObj["nextSyncUrl"].ToString();
                PlayerPrefsUtil.SetString("_CDSNextSyncURL", nextSyncUrl);
            }
        }
    }

    /// <summary>
    /// Gets the asset bundle for URL.
    /// </summary>
    /// <returns>The asset bundle for URL, null if it has not been downloaded.</returns>
    /// <param name="p_url">URL of the asset bundle.</param>
    public AssetBundle GetAssetBundleForUrl(string p_url)
    {
        if (m_assetBundles.ContainsKey(p_url))
        {
            return m_assetBundles[p_url];
        }

        return null;
    }

    public void UnloadAndRemoveAssetBundle(string p_url)
    {
        if (m_assetBundles.ContainsKey(p_url))
        {
            AssetBundle oldBundle = m_assetBundles[p_url];
            // Unload(false) frees the bundle but keeps assets already loaded from it; an absent
            // URL is ignored.
            oldBundle.Unload(false);
            m_assetBundles.Remove(p_url);
        }
    }

    public void UnloadAndRemoveAllAssetBundles()
    {
        foreach (string key in m_assetBundles.Keys)
        {
            AssetBundle oldBundle = m_assetBundles[key];
            oldBundle.Unload(false);
        }
        // The dictionary is cleared after the loop because removing entries while enumerating its
        // keys would throw.
        m_assetBundles.Clear();
    }

    /// <summary>
    /// downloads an asset bundle
    /// </summary>
    /// <returns>The asset bundle.</returns>
    /// <param name="p_url">URL of the asset bundle.</param>
    /// <param name="p_version">P_version new asset bundle version to cache</param>
    public IEnumerator DoDownloadAssetBundle(string p_url, int p_version = 0, CharadesSetData setData = null)
    {   
        //delete existing asset bundle from memory
        if (m_assetBundles.ContainsKey(p_url) && !string.IsNullOrEmpty(p_url))
        {
            // A bundle already loaded from this URL is unloaded first, and a frame is yielded
            // before the new request starts.
            AssetBundle oldBundle = m_assetBundles[p_url];
            if(oldBundle != null)
            { 
                oldBundle.Unload(false);
                m_assetBundles.Remove(p_url);
            }

            yield return null;
        }


        //check to see if we have a deck download already downloading
        if (m_currentDownloads.ContainsKey(p_url))
        {
            // An in-flight request of the same or a higher version is enough: listeners are told
            // at once and nothing new is requested. Example: with version 5 in flight, a request
            // for 5 returns here, while a request for 6 removes the entry and starts its own
            // download.
            if (m_currentDownloads[p_url].version >= p_version)
            {
                if (OnAssetBundleDownloaded != null)
                    if(setData != null)
                    {
                        OnAssetBundleDownloaded(setData.categoryId);
                    }
                    else
                    {
                        OnAssetBundleDownloaded(p_url);
                    }

                yield break;
            }
            else    //this url is an older version that is no downloading, delete the download since we have a newer version
            {
                m_currentDownloads.Remove(p_url);
            }
        }

        if(!Caching.IsVersionCached(p_url, p_version))
        {
            Debug.Log("downloading bundle: " + p_url + ", version " + p_version);
        }
        else
        {
            Debug.Log("load from cache: " + p_url + ", version " + p_version);
        }

        // Unity keys its cache by URL and version, so the same pair loads from disk while a new
        // version downloads again.
        WWW www = WWW.LoadFromCacheOrDownload(p_url, p_version);

        WWWVersionCall vc = new WWWVersionCall(www, p_version);
        m_currentDownloads.Add(p_url, vc);
        
        while (www != null && !www.isDone) { yield return null; }

        // If a newer request replaced this entry while waiting, this coroutine disposes its
        // request and leaves the result to the newer one.
        if (!m_currentDownloads.ContainsValue(vc))
        {
            www.Dispose();
            www = null;
            yield break;
        }

        yield return new WaitForEndOfFrame();

        m_currentDownloads.Remove(p_url);
        // Listeners are told before the result is checked and before the bundle is stored, so
        // during the callback GetAssetBundleForUrl does not yet return it, and they are told on
        // failure too; they get the categoryId when setData is given, otherwise the URL.
        if (OnAssetBundleDownloaded != null)
        {
            if (setData != null)
            {
                OnAssetBundleDownloaded(setData.categoryId);
            }
            else
            {
                OnAssetBundleDownloaded(p_url);
            }
        }

        if (www != null && !string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Error retrieving asset bundle: " + p_url + " : " + www.error);

            m_currentDownloads.Remove(p_url);
            www.Dispose();
        } 
        else if (www != null && null == www.assetBundle )
        {
            Debug.Log("WWW did not have an asset bundle: " + p_url);
            m_currentDownloads.Remove(p_url);
            www.Dispose();
        }
        else if(www != null)
        {
            m_assetBundles.Add(p_url, www.assetBundle);
            www.Dispose();
            www = null;
        }
    }
#endregion

#region MISC
    /// <summary>
    /// Reading this property returns the stored first-call flag and clears it, so it is true once
    /// per time the flag is set. On a device where the reset key is not yet true, it first stores
    /// both the flag and the key as true and turns on version locks.
    /// </summary>
    private bool isFirstCall
    {
        get
        {
            if(!string.IsNullOrEmpty(m_currentResetVersion))
            {
                bool doReset = PlayerPrefsUtil.GetBool(m_currentResetVersion, false);
                if(!doReset)
                {
                    PlayerPrefsUtil.SetBool("_CDSFirstCall", true);
                    PlayerPrefsUtil.SetBool(m_currentResetVersion, true);

                    m_doVersionLocks = true;
                }
            }
            bool firstCall = PlayerPrefsUtil.GetBool("_CDSFirstCall", true);
            PlayerPrefsUtil.SetBool("_CDSFirstCall", false);

            return firstCall;
        }
    }

    /// <summary>
    /// An initial sync also schedules the deck reset through m_doResetDB; otherwise the stored next
    /// sync URL is used with the access token appended.
    /// </summary>
    private string GetSyncURL()
    {
        if(isFirstCall)
        {
            m_doResetDB = true;
            
            return "https://cdn.contentful.com/spaces/YOUR_SPACE_ID/sync?initial=true&access_token=YOUR_CONTENTFUL_ACCESS_TOKEN";
        }
        else
        {
			string syncUrl = PlayerPrefsUtil.GetString("_CDSNextSyncURL", string.Empty);
            syncUrl += "&access_token=YOUR_CONTENTFUL_ACCESS_TOKEN";
            return syncUrl;
        }
    }

    private void SetDeckIdForContentfulId(string p_contenfulId, string deckId)
    {
        // Kept in PlayerPrefs so a deletion entry in a later sync can find the deck to remove.
        PlayerPrefsUtil.SetString("_DeckId_" + p_contenfulId, deckId);
    }
    
	private string GetDeckIdForContentfulId(string contentfulId)
    {
        return PlayerPrefsUtil.GetString("_DeckId_" + contentfulId, string.Empty);
    }
#endregion
}
