/*
 * Keeps a catalogue of charades decks in a local SQLite table, fills it from the Google2u SetData
 * rows, and hands out CharadesSetData objects cached per deck id. Reads go through GetDeckByName,
 * which builds a deck from its row on first request, caches it and starts LoadDeckResourcesAsync
 * to attach an icon from an inspector entry or a downloaded asset bundle. Writes go through
 * AddDeckData and UpdateDeckData, and UpdateDeckData drops the cached object. Release flags,
 * PlayerPrefs unlock keys and deck type decide which decks are listed and playable.
 * LoadDeckOverrides later pulls branded sounds, sprites, colours and streak popups from the
 * bundle, then unloads it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using M8;


/// <summary>
/// Every query method uses m_db, which is opened only in OnInstanceInit, so nothing else here may
/// run before the singleton has initialised.
/// </summary>
public class DeckManager : SingletonBehaviour<DeckManager>
{
    /// <summary>
    /// Receives the id of the deck whose resource load has finished.
    /// </summary>
    public delegate void OnSpriteLoadedAsync(string deckId);

    /// <summary>
    /// Raised by LoadDeckResourcesAsync only for decks that have no inspector entry in
    /// deckAssetData, after the bundle icon attempt. It is raised even when the deck has no bundle
    /// path or the download gave nothing.
    /// </summary>
    public event OnSpriteLoadedAsync OnAssetBundleReady;
    /// <summary>
    /// Inspector-set assets for one deck. When an entry matches a deck id, its icon and audio are
    /// used and no bundle is opened for that deck.
    /// </summary>
    [Serializable]
    public struct DeckAssetData
    {
        public string deckId;
        public Sprite deckIcon;
        public AudioClip musicOverride;
        public AudioClip stingerOverride;
    }
    /// <summary>
    /// Pairs an asset name inside a bundle with the loaded object, so a coroutine can hand its
    /// result back through a reference. obj stays null when the asset is absent.
    /// </summary>
    class ObjectHolder<T>
        where T : UnityEngine.Object
    {
        public string path;
        public T obj;
        public ObjectHolder(string p_path)
        {
            path = p_path;
        }
    }

    /// <summary>
    /// Cache of deck objects keyed by deck id. GetDeckByName returns the same instance on every
    /// later call until UpdateDeckData, RemoveDeck or ResetDatabase drops it, so loaded sprites and
    /// audio live on this object.
    /// </summary>
    private Dictionary<string, CharadesSetData> m_deckDict = new Dictionary<string, CharadesSetData>();
    /// <summary>
    /// Built from the deckAssetData array. When two entries share a deckId, only the first is kept.
    /// </summary>
    private Dictionary<string, DeckAssetData> m_deckAssetData = new Dictionary<string, DeckAssetData>();
    private SqliteDatabase m_db;

    public Sprite defaultDeckIcon;
    /// <summary>
    /// When true, isDeckReleaseFlagValid also accepts the "dev-only" and "qa" flags, so unreleased
    /// decks appear in listings.
    /// </summary>
    public bool debugBuild = false;

    public DeckAssetData[] deckAssetData;

    protected override void OnInstanceInit()
    {
        base.OnInstanceInit();
        // The table is read here without any creation step, so the database file is expected to
        // already contain a Decks table with the base columns.
        m_db = new SqliteDatabase("wordgush.db", false);

        //First populate the deckAssetData dict for fallback, so we can look it up
        //when asset data cant be loaded
        for (int itt = 0; itt < deckAssetData.Length; itt++)
        {
            // This dictionary has to be filled before SetupDB. SetupDB loads every deck, which
            // starts LoadDeckResourcesAsync, and that coroutine checks m_deckAssetData straight
            // away to choose between inspector assets and a bundle download.
            if (!m_deckAssetData.ContainsKey(deckAssetData[itt].deckId))
            {
                m_deckAssetData.Add(deckAssetData[itt].deckId, deckAssetData[itt]);
            }
        }

        // Columns are added first and decks are added afterwards, because AddLegacyDecks inserts
        // values into the new columns and GetDeckByName reads them from each row.
        SetupDB();

        // Runs after SetupDB, so legacy rows added here reach the cache through AddLegacyDecks'
        // own GetDeckByName calls rather than through SetupDB's loop.
        AddLegacyDecks();
    }

    private void SetupDB()
    {
        // Each call probes one column and adds it as TEXT if the probe fails. isAdult is the only
        // column given a non-text type with a default value.
        CheckAddColumn("assetBundlePath");
        CheckAddColumn("releaseFlag");
        CheckAddColumn("unlockCode");
        CheckAddColumn("isAdult", "BOOLEAN NOT NULL DEFAULT FALSE");

        CheckAddColumn("newsUrl");
        CheckAddColumn("newsStartDate");
        CheckAddColumn("newsEndDate");

        // GetDeckIds already calls GetDeckByName for every id through isDeckReleaseFlagValid. The
        // loop below therefore finds the listed decks cached, and each deck's resource coroutine
        // has already been started.
        List<string> decks = GetDeckIds();
        foreach (var deckId in decks)
        {
            var setData = GetDeckByName(deckId);
        }
    }

	public void ResetDatabase()
	{
		string sql;
		
		// clear out old
		sql = "delete from Decks";
		
		// Every deck row is deleted, so decks that came from elsewhere than Google2u SetData are
		// gone after the reset.
		m_db.ExecuteQuery(sql);
		// Clearing this flag makes the following AddLegacyDecks run the one-time IAP-to-Loot
		// conversion again on the freshly inserted rows.
		PlayerPrefsUtil.SetBool("_hasChangedLegacyIAP", false);
        PlayerPrefs.Save();
		
		// The cache has to be emptied as well, or GetDeckByName and doesDeckExist would keep
		// answering from objects whose rows were just deleted.
		m_deckDict.Clear();
		
		// then re-create
		SetupDB();
		AddLegacyDecks ();
	}

    /// <summary>
    /// The probe SELECT throws when the column does not exist, and the catch adds it. If the column
    /// already exists the query just returns no rows, so calling this on every start is harmless.
    /// The column name is concatenated into the SQL as given.
    /// </summary>
    private void CheckAddColumn(string p_colName, string p_colType = "TEXT")
    {
        string sql = "SELECT * FROM Decks WHERE " + p_colName + " = " + SQLStringUtil.MakeSQLString("TEST");
        try
        {
            var toBeIgnored = m_db.ExecuteQuery(sql);
        }
        catch (Exception)
        {
            sql = "ALTER TABLE Decks ADD COLUMN " + p_colName + " " + p_colType;
            // The connection is closed before the ALTER TABLE runs, and ExecuteNonQuery is then
            // called on the closed database object.
            m_db.ForceClose();
            m_db.ExecuteNonQuery(sql);
        }
    }

    /// <summary>
    /// Inserts any SetData row not yet in the table and starts its resource load. On a run where
    /// "_hasChangedLegacyIAP" is still false, it also retypes existing paid decks. The flag is set
    /// at the end, so the retyping happens once per install or reset.
    /// </summary>
    private void AddLegacyDecks()
    {
        bool hasChangedLegacyIAP = PlayerPrefsUtil.GetBool("_hasChangedLegacyIAP");
        Debug.Log("Has Changed Legacy IAP: " + hasChangedLegacyIAP);
        for (int itt = 0; itt < Google2u.SetData.Instance.rowNames.Length; itt++)
        {
            var row_name = Google2u.SetData.Instance.rowNames[itt];
            Google2u.SetDataRow legacyDeckRow = Google2u.SetData.Instance.GetRow(row_name);

            if (!doesDeckExist(row_name))
            {
                //we have a new deck we haven't seen before, add it!
                AddDeck(row_name);
            }
            // When the deck was just loaded into the cache, a resource coroutine is already
            // running from GetDeckByName, so a second one starts here for the same deck.
            StartCoroutine(LoadDeckResourcesAsync(row_name));
            if (!hasChangedLegacyIAP)
            {
                CharadesSetData existingDeck = GetDeckByName(row_name);
                if (existingDeck != null)
                {
                    // Only decks of type "IAP" that have a store id and are not adult are
                    // converted. A deck with type "IAP", storeId "pack1" and isAdult false becomes
                    // type "Loot"; an adult one keeps "IAP".
                    if (existingDeck.deckType == "IAP" && !string.IsNullOrEmpty(existingDeck.storeId) && !existingDeck.isAdult)
                    {
                        // UpdateDeckData takes its arguments in a different order from the deck's
                        // fields: musicVolume is fed from categoryMusicRatio and analyticsId from
                        // titleName. The last four empty strings overwrite the unlock code and the
                        // three news columns.
                        UpdateDeckData(existingDeck.categoryId, "Loot", existingDeck.description,
                            existingDeck.displayName,
                            existingDeck.isLeet,
                            existingDeck.categoryMusicRatio,
                            existingDeck.storeId,
                            existingDeck.streakSet,
                            existingDeck.timePerRound,
                            existingDeck.words,
                            existingDeck.titleName,
                            existingDeck.deckIconPath,
                            existingDeck.musicOverridePath,
                            existingDeck.assetBundlePath,
                            existingDeck.stingerOverridePath,
                            existingDeck.releaseFlag,
                            existingDeck.isAdult,
                            string.Empty,
                            string.Empty,
                            string.Empty,
                            string.Empty
                        );
                    }
                }
            }
        }
        PlayerPrefsUtil.SetBool("_hasChangedLegacyIAP", true);
    }

    /// <summary>
    /// Copies one Google2u row into a new table row. The release flag is left empty and isAdult
    /// false, so isDeckReleaseFlagValid accepts the deck on every build.
    /// </summary>
    private void AddDeck(string p_deckId)
    {
        var deckRow = Google2u.SetData.Instance.GetRow(p_deckId);
        AddDeckData(p_deckId,
            deckRow._AnalyticsId, deckRow._DisplayName,
            deckRow._Description, deckRow._DeckType, deckRow._MusicVolume, deckRow._RoundTime,
            deckRow._StoreId, deckRow._StreakSet, deckRow._DeckIcon, deckRow._IsLeet,
            deckRow._MusicOverride, deckRow._StingerOverride, deckRow._AssetBundleUrl, deckRow._Words, string.Empty, false
        );
    }

    /// <summary>
    /// Inserts a new row; a second insert with an existing id is whatever the table's constraints
    /// make of it. The unlock code is lowercased before storing, so GetDeckByCode only finds it
    /// with a lowercase argument.
    /// </summary>
    public void AddDeckData(string p_deckId, string p_analyticsId, string p_displayName, string p_description, string p_deckType,
                            float p_musicVolume, float p_roundTime, string p_storeId, string p_streakSet, string p_deckIcon, bool p_isLeet,
                            string p_musicOverride, string p_stingerOverride, string p_assetBundleUrl, List<string> p_words, string p_releaseFlag = "", bool p_isAdult = false,
                            string p_unlockCode = "", string p_adURL = "", string p_adStart = "", string p_adEnd = "")
    {
        // Values are built into the SQL text rather than bound as parameters. Strings pass through
        // MakeSQLString, the floats through MakeSQLFloat, so a culture that writes a comma decimal
        // still gives valid SQL.
        var sql = "INSERT INTO Decks(id,analyticsId,displayName,description,type,musicVolume,timePerRound,storeId,streakSet,isLeet,deckIcon,musicOverride,stingerOverride,assetBundlePath,releaseFlag,unlockCode,isAdult,newsUrl,newsStartDate,newsEndDate) "
                + "Values(" + SQLStringUtil.MakeSQLString(p_deckId) + ", " +
                 SQLStringUtil.MakeSQLString(p_analyticsId) + ", " +
                 SQLStringUtil.MakeSQLString(p_displayName) + ", " +
                 SQLStringUtil.MakeSQLString(p_description) + ", " +
                 SQLStringUtil.MakeSQLString(p_deckType) + ", " +
                 SQLStringUtil.MakeSQLFloat(p_musicVolume) + ", " + SQLStringUtil.MakeSQLFloat(p_roundTime) + ", " + SQLStringUtil.MakeSQLString(p_storeId) + ", " +
                 SQLStringUtil.MakeSQLString(p_streakSet) + ", " + SQLStringUtil.MakeSQLBool(p_isLeet) + ", " +
                 SQLStringUtil.MakeSQLString(p_deckIcon) + ", " + SQLStringUtil.MakeSQLString(p_musicOverride) + ", " +
                 SQLStringUtil.MakeSQLString(p_stingerOverride) + ", " + SQLStringUtil.MakeSQLString(p_assetBundleUrl) + ", " +
                 SQLStringUtil.MakeSQLString(p_releaseFlag) + "," + SQLStringUtil.MakeSQLString(p_unlockCode.ToLowerInvariant()) + "," +
                    SQLStringUtil.MakeSQLBool(p_isAdult) + "," + SQLStringUtil.MakeSQLString(p_adURL) + "," + SQLStringUtil.MakeSQLString(p_adStart) + ","
                 + SQLStringUtil.MakeSQLString(p_adEnd)
                 + ")";
        // Words are not part of the INSERT. They are written by a second statement only when a
        // list is given, so a null list leaves the column at its default.
        m_db.ExecuteNonQuery(sql);

        if (p_words != null)
        {
            // Words are stored as one string joined by '|'. For example, ["cat","dog"] is stored
            // as "cat|dog". GetDeckByName splits it back on the same character, so a word that
            // itself contains '|' comes back as two words.
            sql = "UPDATE Decks SET words=" + SQLStringUtil.MakeSQLString(string.Join("|", p_words.ToArray())) + " WHERE id=" + SQLStringUtil.MakeSQLString(p_deckId);
            m_db.ExecuteNonQuery(sql);
        }
    }

    /// <summary>
    /// Overwrites every column of an existing row. An id with no row changes nothing. p_words and
    /// p_unlockCode are dereferenced, so both have to be non-null.
    /// </summary>
    public void UpdateDeckData(string p_deckId, string p_deckType, string p_description, string p_displayName,
                           bool p_isLeet, float p_musicVolume, string p_storeId, string p_streakSet,
                           float p_timePerRound, List<string> p_words, string p_analyticsId, string p_deckIcon,
                           string p_musicOverride, string p_assetBundlePath, string p_stingerOverride, string p_releaseFlag = "",
                            bool p_isAdult = false, string p_unlockCode = "", string p_adURL = "", string p_adStart = "",
                            string p_adEnd = "")
    {
        var sql = "UPDATE Decks SET " +
                        "type=" + SQLStringUtil.MakeSQLString(p_deckType) + ", " +
                        "description=" + SQLStringUtil.MakeSQLString(p_description) + ", " +
                        "displayName=" + SQLStringUtil.MakeSQLString(p_displayName) + ", " +
                        "isLeet=" + SQLStringUtil.MakeSQLBool(p_isLeet) + ", " +
                        "musicVolume=" + SQLStringUtil.MakeSQLFloat(p_musicVolume) + ", " +
                        "storeId=" + SQLStringUtil.MakeSQLString(p_storeId) + ", " +
                        "streakSet=" + SQLStringUtil.MakeSQLString(p_streakSet) + ", " +
                        "timePerRound=" + SQLStringUtil.MakeSQLFloat(p_timePerRound) + ", " +
                        "words=" + SQLStringUtil.MakeSQLString(string.Join("|", p_words.ToArray())) + ", " +
                        "analyticsId=" + SQLStringUtil.MakeSQLString(p_analyticsId) + ", " +
                        "deckIcon=" + SQLStringUtil.MakeSQLString(p_deckIcon) + ", " +
                        "musicOverride=" + SQLStringUtil.MakeSQLString(p_musicOverride) + ", " +
                        "assetBundlePath=" + SQLStringUtil.MakeSQLString(p_assetBundlePath) + ", " +
                        "stingerOverride=" + SQLStringUtil.MakeSQLString(p_stingerOverride) + ", " +
                        "isAdult=" + SQLStringUtil.MakeSQLBool(p_isAdult) + ", " +
                        "releaseFlag=" + SQLStringUtil.MakeSQLString(p_releaseFlag) + "," +
                        "newsUrl=" + SQLStringUtil.MakeSQLString(p_adURL) + "," +
                        "newsStartDate=" + SQLStringUtil.MakeSQLString(p_adStart) + "," +
                        "newsEndDate=" + SQLStringUtil.MakeSQLString(p_adEnd) + "," +
                        "unlockCode=" + SQLStringUtil.MakeSQLString(p_unlockCode.ToLowerInvariant()) + " " +
                        "WHERE id=" + SQLStringUtil.MakeSQLString(p_deckId);

        m_db.ExecuteNonQuery(sql);

        // Dropping the cached object makes the next GetDeckByName build a fresh one from the
        // updated row and start a new resource load. Callers that still hold the old object keep
        // stale data.
        if (m_deckDict.ContainsKey(p_deckId))
        {
            m_deckDict.Remove(p_deckId);
        }
    }

    public void RemoveDeck(string p_deckId)
    {
        var sql = "DELETE FROM Decks WHERE id = " + SQLStringUtil.MakeSQLString(p_deckId);
        m_db.ExecuteNonQuery(sql);
        // The PlayerPrefs unlock key named after this id is not touched, so re-adding a deck with
        // the same id brings back its unlocked state.
        if (m_deckDict.ContainsKey(p_deckId))
        {
            m_deckDict.Remove(p_deckId);
        }
    }

    /// <summary>
    /// Returns the cached deck, or builds it from its row and caches it. Returns null and logs a
    /// message when no row exists.
    /// </summary>
    public CharadesSetData GetDeckByName(string p_deckId)
    {
        if (m_deckDict.ContainsKey(p_deckId))
        {
            return m_deckDict[p_deckId];
        }

        if (doesDeckExist(p_deckId))
        {
            var datatable = m_db.ExecuteQuery("SELECT * FROM Decks WHERE id = " + SQLStringUtil.MakeSQLString(p_deckId));
            // doesDeckExist found a row just above, so index 0 exists. When several rows share the
            // id, the first returned row is used.
            DataRow row = datatable[0];
            List<string> words = new List<string>();

            string wordValues = row["words"] == null ? string.Empty : row["words"].ToString();

            // Empty pieces are dropped and each word is trimmed. For example, "cat| dog||bird "
            // gives ["cat","dog","bird"].
            var wordArr = wordValues.Split("|".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            for (int wordItt = 0; wordItt < wordArr.Length; wordItt++)
            {
                words.Add(wordArr[wordItt].Trim());
            }

            // musicVolume is unboxed as a double and timePerRound as an int, so the database layer
            // has to return those column values as exactly those types or the casts throw.
            var deck = new CharadesSetData(SQLStringUtil.GetSQLString(row["id"]), SQLStringUtil.GetSQLString(row["description"]),
                                            SQLStringUtil.GetSQLString(row["displayName"]), SQLStringUtil.GetSQLString(row["analyticsId"]),
                                            SQLStringUtil.GetSQLString(row["storeId"]), (float)((double)row["musicVolume"]), (int)row["timePerRound"],
                                            SQLStringUtil.GetSQLString(row["streakSet"]), SQLStringUtil.GetSQLString(row["type"]),
                                            words, SQLStringUtil.GetSQLBool(row["isLeet"]), SQLStringUtil.GetSQLString(row["deckIcon"]),
                                            SQLStringUtil.GetSQLString(row["musicOverride"]), SQLStringUtil.GetSQLString(row["stingerOverride"]),
                                            SQLStringUtil.GetSQLString(row["assetBundlePath"]), SQLStringUtil.GetSQLString(row["releaseFlag"]),
                                            SQLStringUtil.GetSQLBool(row["isAdult"]), SQLStringUtil.GetSQLString(row["newsUrl"]),
                                            SQLStringUtil.GetSQLString(row["newsStartDate"]), SQLStringUtil.GetSQLString(row["newsEndDate"]));

            // The deck is cached before the coroutine starts. StartCoroutine runs the coroutine up
            // to its first yield immediately, and the coroutine's own GetDeckByName call has to
            // hit the cache. Otherwise it would query again and start yet another load.
            m_deckDict.Add(p_deckId, deck);

            StartCoroutine(LoadDeckResourcesAsync(deck.categoryId, deck.GetAssetBundleVersion()));

            return deck;
        }
        else
        {
            Debug.Log("Deck " + p_deckId + " does not exist!");
            return null;
        }
    }

    /// <summary>
    /// Returns the first deck with a matching store id whose release flag passes. Rows with the
    /// same store id but a rejected flag are skipped, and null is returned when none qualifies.
    /// </summary>
    public CharadesSetData GetDeckByStoreId(string p_storeId)
    {
        string sql = "SELECT id FROM Decks WHERE storeId = " + SQLStringUtil.MakeSQLString(p_storeId);
        var datatable = m_db.ExecuteQuery(sql);
        for (int itt = 0; itt < datatable.Rows.Count; itt++)
        {
            DataRow row = datatable.Rows[itt];
            string deckId = row["id"].ToString();
            var isValid = isDeckReleaseFlagValid(deckId);
            if (isValid)
            {
                var deck = GetDeckByName(deckId);
                if (deck != null)
                {
                    return deck;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Only decks already in the cache are considered, so a deck whose row exists but has not been
    /// requested yet is missing from the result.
    /// </summary>
    public List<string> GetDecksByType(string p_deckType)
    {
        List<string> returnDecks = new List<string>();

        var keys = m_deckDict.Keys;
        foreach (var key in keys)
        {
            CharadesSetData currDeck = GetDeckByName(key);
            if (currDeck.deckType == p_deckType && isDeckReleaseFlagValid(key))
            {
                returnDecks.Add(key);
            }
        }
        return returnDecks;
    }

    /// <summary>
    /// Checking each id's release flag goes through GetDeckByName, so listing the ids also caches
    /// every deck and starts each deck's resource load.
    /// </summary>
    public List<string> GetDeckIds()
    {
        string sql = "SELECT id FROM Decks";
        var datatable = m_db.ExecuteQuery(sql);
        List<string> ids = new List<string>();
        for (int itt = 0; itt < datatable.Rows.Count; itt++)
        {
            DataRow row = datatable.Rows[itt];
            string deckId = row["id"].ToString();
            bool isValid = isDeckReleaseFlagValid(deckId);
            if (isValid)
            {
                ids.Add(deckId);
            }
        }
        return ids;
    }

    /// <summary>
    /// Filters the list in place. A deck is kept only when it exists and IsDeckAvailable matches
    /// p_availability. Decks missing from the table are always removed, whichever value is passed.
    /// </summary>
    public void FilterDecksByAvailability(List<string> p_list, bool p_availability)
    {
        for (int itt = 0; itt < p_list.Count; itt++)
        {
            if (doesDeckExist(p_list[itt]))
            {
                bool deckIsAvailable = IsDeckAvailable(p_list[itt]);
                if (deckIsAvailable != p_availability)
                {
                    p_list.RemoveAt(itt);
                    // Stepping back after RemoveAt keeps the next element from being skipped. With
                    // [a,b,c] and b removed at index 1, itt goes to 0 and then back to 1, which is
                    // now c.
                    itt--;
                }
            }
            else
            {
                p_list.RemoveAt(itt);
                itt--;
            }
        }
    }

    /// <summary>
    /// Unlike FilterDecksByAvailability, this looks only at the PlayerPrefs key named after the
    /// deck id. It ignores store-id keys, viral unlocks and the "Free" type, and it also drops
    /// decks whose release flag is rejected.
    /// </summary>
    public void FilterDecksByUnlocked(List<string> p_list, bool p_availability)
    {
        for (int itt = 0; itt < p_list.Count; itt++)
        {
            if (doesDeckExist(p_list[itt]))
            {
                bool deckIsUnlocked = GetDeckUnlocked(p_list[itt]);
                if (deckIsUnlocked != p_availability || !isDeckReleaseFlagValid(p_list[itt]))
                {
                    p_list.RemoveAt(itt);
                    itt--;
                }
            }
            else
            {
                p_list.RemoveAt(itt);
                itt--;
            }
        }
    }

    /// <summary>
    /// Checks the cache before the table, so a cached deck counts as existing without a query.
    /// </summary>
    public bool doesDeckExist(string p_deckId)
    {
        if (m_deckDict.ContainsKey(p_deckId))
        {
            return true;
        }
        var datatable = m_db.ExecuteQuery("SELECT * FROM Decks WHERE id = " + SQLStringUtil.MakeSQLString(p_deckId));
        return (datatable.Rows.Count > 0);
    }

    public void UnlockDeck(string p_deckId)
    {
        // The deck id itself is the PlayerPrefs key. IsDeckAvailable also checks a key named after
        // the deck's store id, so unlocking by store id and by deck id are separate flags.
        PlayerPrefsUtil.SetBool(p_deckId, true);
        PlayerPrefs.Save();
    }

    public void LockDeck(string p_deckId)
    {
        PlayerPrefsUtil.SetBool(p_deckId, false);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns the id of the first row whose stored unlock code equals p_code. Returns an empty
    /// string for an empty code, for no match, or for a matched row without an id. Codes are stored
    /// lowercased, so p_code has to be lowercase to match.
    /// </summary>
    public string GetDeckByCode(string p_code)
    {
        if (string.IsNullOrEmpty(p_code))
        {
            return string.Empty;
        }
        string sql = "SELECT * FROM Decks WHERE unlockCode = " + SQLStringUtil.MakeSQLString(p_code);

        var dataTable = m_db.ExecuteQuery(sql);
        if (dataTable.Rows.Count > 0)
        {
            foreach (DataRow row in dataTable.Rows)
            {
                if (row.ContainsKey("id"))
                {
                    return row["id"].ToString();
                }
            }
        }
        else
        {
            return string.Empty;
        }
        return string.Empty;
    }

    /// <summary>
    /// Reads the same PlayerPrefs key that UnlockDeck and LockDeck write. A missing key counts as
    /// locked.
    /// </summary>
    public bool GetDeckUnlocked(string key)
    {
        return PlayerPrefsUtil.GetBool(key, false);
    }

    /// <summary>
    /// Checks are applied in order, and the first true condition wins. A missing deck or a rejected
    /// release flag gives false; otherwise a viral unlock, a store-id unlock, a deck-id unlock, or
    /// type "Free" gives true. For example, a "Loot" deck with no unlock keys is unavailable, while
    /// a "Free" one is available.
    /// </summary>
    public bool IsDeckAvailable(string p_deckId)
    {
        CharadesSetData currDeck = GetDeckByName(p_deckId);
        if (currDeck == null)
        {
            return false;
        }

        var isValid = isDeckReleaseFlagValid(p_deckId);

        if (!isValid)
        {
            return false;
        }

        if (currDeck.viralLocked && CharadesSetData.CheckViralUnlocked(p_deckId))
        {
            return true;
        }
        if (!string.IsNullOrEmpty(currDeck.storeId) && GetDeckUnlocked(currDeck.storeId))
        {
            return true;
        }
        if (GetDeckUnlocked(p_deckId))
        {
            return true;
        }
        if (currDeck.deckType == "Free")
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// currDeck is dereferenced without a null check, so this expects the deck to exist. An empty
    /// or null flag always passes. For example, "qa" passes only when debugBuild is true, and
    /// "published-new" passes on any build.
    /// </summary>
    public bool isDeckReleaseFlagValid(string p_deckId)
    {
        CharadesSetData currDeck = GetDeckByName(p_deckId);

        bool validReleaseFlag = false;
        if (debugBuild)
        {
            validReleaseFlag = currDeck.releaseFlag == "dev-only" ||
                currDeck.releaseFlag == "qa" ||
                currDeck.releaseFlag == "published" ||
                currDeck.releaseFlag == "published-new";
        }
        else
        {
            validReleaseFlag = currDeck.releaseFlag == "published" ||
                currDeck.releaseFlag == "published-new";
        }

        var emptyCheckReleaseFlag = string.IsNullOrEmpty(currDeck.releaseFlag);

        return validReleaseFlag || emptyCheckReleaseFlag;
    }

    /// <summary>
    /// Sets the deck icon, and the inspector assets when present. Otherwise it downloads the deck's
    /// bundle if needed and loads the icon from it. The deck is fetched by id rather than passed
    /// in, so it works on whatever object the cache holds.
    /// </summary>
    public IEnumerator LoadDeckResourcesAsync(string p_deckId,int p_version = 0)
    {
        var setData = GetDeckByName(p_deckId);
        if (setData == null)
            yield break;

        // Load from assetbundle.

        setData.deckIcon = defaultDeckIcon;

        // Decks with an inspector entry never touch a bundle here, and OnAssetBundleReady is not
        // raised for them.
        if (m_deckAssetData.ContainsKey(p_deckId))
        {
            var data = m_deckAssetData[p_deckId];
            setData.deckIcon = data.deckIcon;
            setData.musicOverride = data.musicOverride;
            setData.stingerOverride = data.stingerOverride;
        }
        else
        { 
            if (!string.IsNullOrEmpty(setData.assetBundlePath))
            {
                // The download is only started when the bundle is not already held for this url.
                // Both loaders wait on it with yield return before checking again.
                if (null == CDSManager.instance.GetAssetBundleForUrl(setData.assetBundlePath))
                {
                    yield return StartCoroutine(CDSManager.instance.DoDownloadAssetBundle(setData.assetBundlePath, p_version, setData));
                }

                if (null != CDSManager.instance.GetAssetBundleForUrl(setData.assetBundlePath))
                {
                    var bundle = CDSManager.instance.GetAssetBundleForUrl(setData.assetBundlePath);
                    var assetNames = bundle.GetAllAssetNames();
                    // An empty deckIconPath falls back to the naming convention. For example,
                    // categoryId "animals" looks for "DeckIcon_animals".
                    var deckIconPath = string.IsNullOrEmpty(setData.deckIconPath) ? "DeckIcon_" + setData.categoryId : setData.deckIconPath;
                    var iconRequest = bundle.LoadAssetAsync<Sprite>(deckIconPath);
                    while (!iconRequest.isDone) {
                        yield return null;
                    }
                    setData.deckIcon = iconRequest.asset as Sprite;
                    if (null == iconRequest.asset)
                    {
                        // The fallback takes the first asset name in the bundle and strips its
                        // folders and extension. For example, "assets/decks/foo.png" becomes
                        // "foo". Whatever that asset is, it is only kept if it loads as a Sprite.
                        var split = assetNames[0].Split("/".ToCharArray());
                        var PNGName = split[split.Length - 1].Split(".".ToCharArray())[0];
                        Debug.Log("did not find deck icon path: " + deckIconPath + ", using " + PNGName + " instead");
                        iconRequest = bundle.LoadAssetAsync(PNGName);
                        while (!iconRequest.isDone)
                        {
                            yield return null;
                        }
                        setData.deckIcon = iconRequest.asset as Sprite;
                        
                    }
                    // If neither lookup produced a sprite, the default icon set at the top is
                    // restored, because the assignments above overwrote it with null.
                    if (setData.deckIcon == null)
                    {
                        setData.deckIcon = defaultDeckIcon;
                    }
                }
                else
                {
                    // When the bundle is still missing after the download attempt, the deck's
                    // stored version goes up by one. GetDeckByName and LoadDeckOverrides pass that
                    // version into the next load of this deck.
                    setData.SetAssetBundleVersion(setData.GetAssetBundleVersion() + 1);
                }
            }

            if (OnAssetBundleReady != null)
            {
                OnAssetBundleReady.Invoke(p_deckId);
            }
        }

    }


    /// <summary>
    /// Starts the branded-asset load for a deck and passes the deck's current bundle version.
    /// Nothing happens for an unknown id.
    /// </summary>
    public void LoadDeckOverrides(string p_deckId)
    {
        var setData = GetDeckByName(p_deckId);
        if (setData != null)
        {
            StartCoroutine(LoadDeckOverridesAsync(p_deckId, setData.GetAssetBundleVersion()));
        }
    }

    private IEnumerator LoadDeckOverridesAsync(string p_deckId, int p_version = 0)
    {
        var setData = GetDeckByName(p_deckId);

        // The flag is set before the first yield, so a second call made while the first is still
        // running exits here. A load that finds no bundle is also never retried for this deck
        // object.
        if (setData == null || setData.overridesLoaded)
            yield break;

        setData.overridesLoaded = true;

        // Load from assetbundle.
        if (m_deckAssetData.ContainsKey(p_deckId))
        {
            var data = m_deckAssetData[p_deckId];
            // For decks with inspector data, only the icon and the music and stinger are set. No
            // branded sounds, sprites, popups or colours are loaded for them.
            setData.deckIcon = data.deckIcon;
            setData.musicOverride = data.musicOverride;
            setData.stingerOverride = data.stingerOverride;
        }
        else
        {
            if (!string.IsNullOrEmpty(setData.assetBundlePath))
            {
                if (null == CDSManager.instance.GetAssetBundleForUrl(setData.assetBundlePath))
                {
                    yield return StartCoroutine(CDSManager.instance.DoDownloadAssetBundle(setData.assetBundlePath, p_version, setData));
                }

                if (null != CDSManager.instance.GetAssetBundleForUrl(setData.assetBundlePath))
                {
                    var bundle = CDSManager.instance.GetAssetBundleForUrl(setData.assetBundlePath);

                    // Load Ad
                    var adImagePath = "NewsImage_" + setData.categoryId;
                    // The news image is loaded only when the bundle contains "NewsImage_" followed
                    // by the category id. Otherwise adImage is left as it was.
                    if (bundle.Contains(adImagePath))
                    {
                        var adImageReq = bundle.LoadAssetAsync<Sprite>(adImagePath);
                        while (!adImageReq.isDone)
                        {
                            yield return null;
                        }
                        setData.adImage = adImageReq.asset as Sprite;
                    }

                    // Load the rest!

                    var brandedDeckOverrides = new[]
                    {
                        new ObjectHolder<AudioClip>("PassSFX_" +p_deckId),
                        new ObjectHolder<AudioClip>("GameOverSFX_" +p_deckId),
                        new ObjectHolder<AudioClip>("CountdownSFX_" +p_deckId),
                        new ObjectHolder<AudioClip>("AcceptSFX_" +p_deckId),
                        new ObjectHolder<AudioClip>("PlaceOnForeheadSFX_" +p_deckId),
                    };
                    // Each asset is awaited in turn and registered under its lookup name even when
                    // missing, so AddAudioOverride can be given a null clip.
                    for (int i = 0; i < brandedDeckOverrides.Length; i++)
                    {
                        yield return StartCoroutine(GetAssetFromBundle(bundle, brandedDeckOverrides[i]));
                        setData.AddAudioOverride(brandedDeckOverrides[i].path, brandedDeckOverrides[i].obj);
                    }
                    var brandedDeckSprites = new[]
                    {
                        new ObjectHolder<Sprite>("MatchReviewBackground_" +p_deckId),
                        new ObjectHolder<Sprite>("GameBackground_" +p_deckId),
                        new ObjectHolder<Sprite>("PlaceOnForeheadSprite_" +p_deckId),
                        new ObjectHolder<Sprite>("Countdown1_" +p_deckId),
                        new ObjectHolder<Sprite>("Countdown2_" +p_deckId),
                        new ObjectHolder<Sprite>("Countdown3_" +p_deckId),
                    };
                    for (int i = 0; i < brandedDeckSprites.Length; i++)
                    {
                        yield return StartCoroutine(GetAssetFromBundle(bundle, brandedDeckSprites[i]));
                        setData.AddSpriteOverride(brandedDeckSprites[i].path, brandedDeckSprites[i].obj);
                    }

                    // Both candidate names are tried and the loop does not stop at the first hit.
                    // When the bundle has both the path stored on the deck and "Music_" plus the
                    // category id, the conventional name loads last and wins.
                    yield return StartCoroutine(LoadMusicOverride(setData, bundle,
                        new string[] { setData.musicOverridePath, "Music_" + setData.categoryId }));
                    yield return StartCoroutine(LoadStingerOverride(setData, bundle,
                        new string[] { setData.stingerOverridePath, "Stinger_" + setData.categoryId }));

                    var jsonPath = "JSON_" +setData.categoryId;
					if(bundle.Contains(jsonPath))
					{	
						var jsonReq = bundle.LoadAssetAsync<TextAsset>(jsonPath);
						while (!jsonReq.isDone)
						{
							yield return null;
						}
						TextAsset jsonText = jsonReq.asset as TextAsset;
						// The JSON is expected to be an object at its root. The streak popup
						// description comes from it, and the popup assets it names are then loaded
						// from the same bundle.
						Dictionary<string, object> streakSetJsonObj = MiniJSON.Json.Deserialize(jsonText.text) as Dictionary<string, object>;

                        var pcvo = new PopupCharVO();
                        pcvo.InitFromJSONObject(streakSetJsonObj);

                        var pGroup = new StreakPopupData.PopupGroup();
                        var scoreGroup = new StreakPopupData.PopupGroup();

                        //Now load all the assets in the json from the bundle
                        yield return StartCoroutine(LoadAssetsFromVOBundle(bundle, pcvo, pGroup, scoreGroup));

                        //Now add the group to the singleton, set it to null if it has nothing
                        if (pGroup.happyPopups.Length > 0 && pGroup.sadPopups.Length > 0)
                        {
                            pGroup.deckId = p_deckId;
                            StreakPopupData.instance.AddEntry(pGroup);
                        }

                        if (scoreGroup.happyPopups.Length > 0 && scoreGroup.sadPopups.Length > 0)
                        {
                            // The score group is registered under the deck id with "_score"
                            // appended, so it sits beside the streak group in the same store.
                            scoreGroup.deckId = p_deckId + "_score";
                            StreakPopupData.instance.AddEntry(scoreGroup);
                        }

                        // The colours are copied whenever the JSON asset exists, even when neither
                        // popup group was registered.
                        setData.backgroundOverrideColor = pcvo.backgroundColor;
                        setData.matchReviewOverrideColor = pcvo.matchReviewColor;
                    }

                    // Unload the assetBundle to release memory (Otherwise this thing will always be in memory, even if not used.)
                    CDSManager.instance.UnloadAndRemoveAssetBundle(setData.assetBundlePath);
                }
            }
        }
    }

    /// <summary>
    /// Tries each path in order and assigns every one that loads, so the last existing path decides
    /// the clip. Empty or absent paths are skipped, and the field is left untouched when none
    /// loads.
    /// </summary>
    IEnumerator LoadMusicOverride(CharadesSetData p_setData, AssetBundle bundle, string[] p_paths)
    {
        for (int i = 0; i < p_paths.Length; i++)
        {
            var currPath = p_paths[i];
            if (!string.IsNullOrEmpty(currPath) && bundle.Contains(currPath))
            {
                var req = bundle.LoadAssetAsync<AudioClip>(currPath);
                while (!req.isDone)
                {
                    yield return null;
                }
                p_setData.musicOverride = req.asset as AudioClip;
            }
        }
    }

    /// <summary>
    /// Follows the same rule as LoadMusicOverride: the last path in the list that exists in the
    /// bundle sets the stinger clip.
    /// </summary>
    IEnumerator LoadStingerOverride(CharadesSetData p_setData, AssetBundle bundle, string[] p_paths)
    {
        for (int i = 0; i < p_paths.Length; i++)
        {
            var currPath = p_paths[i];
            if (!string.IsNullOrEmpty(currPath) && bundle.Contains(currPath))
            {
                var req = bundle.LoadAssetAsync<AudioClip>(currPath);
                while (!req.isDone)
                {
                    yield return null;
                }
                p_setData.stingerOverride = req.asset as AudioClip;
            }
        }
    }

    /// <summary>
    /// Loads the four popup lists one entry at a time. An entry is kept only if its sprite loaded,
    /// so missing sprites just shorten the arrays written into the two groups at the end.
    /// </summary>
    IEnumerator LoadAssetsFromVOBundle(AssetBundle bundle, PopupCharVO vo, StreakPopupData.PopupGroup pGroup, StreakPopupData.PopupGroup scoreGroup)
    {
        List<CharadesPopupChar.PopupCharInfo> sad = new List<CharadesPopupChar.PopupCharInfo>();
        List<CharadesPopupChar.PopupCharInfo> happy = new List<CharadesPopupChar.PopupCharInfo>();
        List<CharadesPopupChar.PopupCharInfo> sadScore = new List<CharadesPopupChar.PopupCharInfo>();
        List<CharadesPopupChar.PopupCharInfo> happyScore = new List<CharadesPopupChar.PopupCharInfo>();

        for (int i = 0; i < vo.sadChars.Count; i++)
        {
            var info = new CharadesPopupChar.PopupCharInfo();
            yield return StartCoroutine(LoadAssetsForStreak(bundle, vo.sadChars[i], info));
            if (null != info.spriteImage)
                sad.Add(info);
        }
        for (int i = 0; i < vo.happyChars.Count; i++)
        {
            var info = new CharadesPopupChar.PopupCharInfo();
            yield return StartCoroutine(LoadAssetsForStreak(bundle, vo.happyChars[i], info));
            if (null != info.spriteImage)
                happy.Add(info);
        }
        for (int i = 0; i < vo.happyCharsScore.Count; i++)
        {
            var info = new CharadesPopupChar.PopupCharInfo();
            yield return StartCoroutine(LoadAssetsForStreak(bundle, vo.happyCharsScore[i], info));
            if (null != info.spriteImage)
                happyScore.Add(info);
        }
        for (int i = 0; i < vo.sadCharsScore.Count; i++)
        {
            var info = new CharadesPopupChar.PopupCharInfo();
            yield return StartCoroutine(LoadAssetsForStreak(bundle, vo.sadCharsScore[i], info));
            if (null != info.spriteImage)
                sadScore.Add(info);
        }
        //Finally add them all to the PopupGroup
        pGroup.sadPopups = sad.ToArray();
        pGroup.happyPopups = happy.ToArray();
        scoreGroup.happyPopups = happyScore.ToArray();
        scoreGroup.sadPopups = sadScore.ToArray();
    }

    /// <summary>
    /// Fills info with the popup's sprite and the clips that exist. It stops before the sounds when
    /// the sprite is unnamed, missing or not a Sprite, which leaves spriteImage null so the caller
    /// drops the entry.
    /// </summary>
    IEnumerator LoadAssetsForStreak(AssetBundle bundle, PopupCharVO.StreakInfoVO sivo, CharadesPopupChar.PopupCharInfo info)
    {
        // load popup sprite
        if (!string.IsNullOrEmpty(sivo.sprite) && bundle.Contains(sivo.sprite))
        {
            var spriteReq = bundle.LoadAssetAsync<Sprite>(sivo.sprite);
            while (!spriteReq.isDone)
            {
                yield return null;
            }
            var spriteAsset = spriteReq.asset as Sprite;
            if (null != spriteAsset)
            {
                info.spriteImage = spriteReq.asset as Sprite;
            }
            else
                yield break;
        }
        else
            yield break;


        // load popup sounds
        List<AudioClip> audioClips = new List<AudioClip>();
        // Clip names not in the bundle, and assets that are not AudioClips, are skipped.
        // info.sounds can therefore be shorter than the list, or empty.
        for (int k = 0; k < sivo.audioClips.Count; k++)
        {
            if (!bundle.Contains(sivo.audioClips[k]))
                continue;

            var audioReq = bundle.LoadAssetAsync<AudioClip>(sivo.audioClips[k]);
            while (!audioReq.isDone)
            {
                yield return null;
            }
            var clip = audioReq.asset as AudioClip;
            if (null != clip)
            {
                audioClips.Add(clip);
            }
        }
        //Add all the sounds to this thing...
        info.sounds = audioClips.ToArray();

    }

    /// <summary>
    /// Loads the named asset as type T into the holder. When the bundle lacks the name, the
    /// coroutine ends at once and obj keeps its previous value, null for a new holder.
    /// </summary>
    IEnumerator GetAssetFromBundle<T>(AssetBundle bundle, ObjectHolder<T> objectHolder) where T : UnityEngine.Object
    {
        if (!bundle.Contains(objectHolder.path) || objectHolder == null)
            yield break;

        var req = bundle.LoadAssetAsync(objectHolder.path, typeof(T));
        while (!req.isDone)
        {
            yield return null;
        }
        objectHolder.obj = req.asset as T;
    }
}
