/*
 * Holds one deck's settings and word list, set once by the constructor, plus state kept on the
 * device for that deck. Viral lock timing, the viral cooldown and asset bundle versions live in
 * player prefs and are read through static helpers keyed by deck id, so callers need no instance.
 * GetShuffledStringArray orders the words with those not yet marked by AddWord first. The set of
 * used words is shared by every instance with the same titleName. Loaded sprites and audio clips
 * are cached per instance in dictionaries keyed by path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//this matches an entry received from contenful, that's up in charadesWeb
public class CharadesSetData
{
	public CharadesSetData ( string p_deckId,
		string p_description,
		string p_displayName,
		string p_analyticsId,
		string p_storeId,
		float p_categoryMusicRatio,
		int p_timePerRound,
		string p_streakSet,
		string p_deckType,
		List<string> p_words,
		bool p_isLeet = false,
		string p_spritePath = "",
		string p_musicOverridePath = "",
		string p_stingerOverridePath = "",
		string p_assetBundlePath = "",
		string p_releaseFlag = "",
		bool p_isAdult = false,
		string p_adURL = "",
		string p_adStart = "",
		string p_adEnd = ""
	)
	{
		categoryId = p_deckId;
		description = p_description;
		titleName = p_analyticsId;
		storeId = p_storeId;
		categoryMusicRatio = p_categoryMusicRatio;
		displayName = p_displayName;
		timePerRound = p_timePerRound;
		streakSet = p_streakSet;
		deckType = p_deckType;
		words = p_words;
		isLeet = p_isLeet;
		deckIconPath = p_spritePath;
		musicOverridePath = p_musicOverridePath;
		stingerOverridePath = p_stingerOverridePath;
		assetBundlePath = p_assetBundlePath;
		releaseFlag = p_releaseFlag;
		isAdult = p_isAdult;
		adURL = p_adURL;

		// An empty ad date becomes DateTime(0), the earliest value. With both dates empty the ad
		// window in doesHaveAd is empty.
		adStartTime = string.IsNullOrEmpty( p_adStart ) ? new DateTime( 0 ) : TimeFormatter.ConvertTimeStampyyyyMMddTHHmmZ( p_adStart );
		adEndTime = string.IsNullOrEmpty( p_adEnd ) ? new DateTime( 0 ) : TimeFormatter.ConvertTimeStampyyyyMMddTHHmmZ( p_adEnd );
	}

	public bool viralLocked {
		get {
			// Deck type strings are compared exactly, so case and spelling must match.
			return deckType == "Viral";
		}
	}

	public bool isIAPItem {
		get {
			return deckType == "IAP";
		}
	}

	public bool isLootItem {
		get {
			return deckType == "Loot";
		}
	}

	public bool isLeet { get; private set; }

	public string titleName { get; private set; } // Parked as An Analytics ID but its not necessarily

	public int timePerRound { get; private set; }

	public string description { get; private set; }

	public float categoryMusicRatio { get; private set; }

	public string storeId { get; private set; }

	public string displayName { get; private set; }

	public string streakSet { get; private set; }

	public string deckType { get; private set; }

	public string categoryId { get; private set; }


	public Sprite deckIcon { get; set; }
	public AudioClip musicOverride { get; set; }
	public AudioClip stingerOverride { get; set; }

	public string deckIconPath { get; private set; }
	public string musicOverridePath { get; private set; }
	public string stingerOverridePath { get; private set; }
	public string assetBundlePath { get; private set; }
	public string releaseFlag { get; private set; }
	public bool isAdult { get; private set; }

	public bool overridesLoaded;
	public List<string> words;

	public Color backgroundOverrideColor = Color.white;
	public Color matchReviewOverrideColor = Color.white;


	/// <summary>
	/// Caches of loaded assets keyed by path. The first clip or sprite added for a path is kept,
	/// and later ones are ignored.
	/// </summary>
	Dictionary<string, Sprite> m_spriteOverrides = new Dictionary<string, Sprite>();
	Dictionary<string, AudioClip> m_audioOverrides = new Dictionary<string, AudioClip>();

	public Sprite adImage { get; set; }

	//Ad Info
	public DateTime adStartTime;
	public DateTime adEndTime;

	public bool doesHaveAd
	{
		get
		{
			bool hasImage = adImage != null;
			// Both bounds are strict, so the ad shows only after adStartTime and before adEndTime.
			// It never shows when both are DateTime(0).
			bool hasValidURL = UnbiasedTime.Instance.Now() > adStartTime && UnbiasedTime.Instance.Now() < adEndTime;
			return hasImage && hasValidURL;
		}
	}

	public string adURL { get; set; }

	public bool IsViralUnlocked
	{
		get {
			return CheckViralUnlocked(categoryId);
		}
	}

	public static DateTime GetViralLockStartTime(string p_key)
	{
		string viralLock = PlayerPrefsUtil.GetString("_ViralLock" + p_key);
		if(string.IsNullOrEmpty(viralLock))
		{
			// Falls back to a key built from the display name of the deck that DeckManager returns
			// for this id.
			viralLock = PlayerPrefsUtil.GetString( "_ViralLock" + DeckManager.instance.GetDeckByName( p_key ).displayName );
		}


		long ticks;
		// A missing or unparseable value counts as starting now, so the end time becomes now plus
		// three days.
		if( !long.TryParse( viralLock, out ticks ) )
			ticks = UnbiasedTime.Instance.Now().Ticks;
		var startTime = new DateTime( ticks );
		return startTime;
	}

	public static bool CheckViralUnlocked(string p_key)
	{
		string viralLock = PlayerPrefsUtil.GetString("_ViralLock" + p_key);
		if(string.IsNullOrEmpty(viralLock))
		{
			viralLock = PlayerPrefsUtil.GetString( "_ViralLock" + DeckManager.instance.GetDeckByName( p_key ).displayName );
		}

		// Nothing stored under either key means the deck was never unlocked.
		if( string.IsNullOrEmpty(viralLock) )
			return false;

		// The deck stays unlocked for three days from the stored start. For example, a start at
		// noon on day 1 stays unlocked until noon on day 4.
		if( UnbiasedTime.Instance.Now().Ticks < GetViralLockEndTime( p_key ).Ticks )
			return true;

		return false;
	}

	public static DateTime GetViralLockEndTime(string p_key)
	{
		return GetViralLockStartTime( p_key ).AddDays( 3 );
	}

	public DateTime ViralLockEndTime
	{
		get {
			return GetViralLockEndTime( categoryId );
		}
	}

	//after a viral category is picked this is called so it's added to player prefs
	public void DoViralUnlock()
	{
		DoViralUnlock( categoryId );
	}

	public static void DoViralUnlock(string p_key)
	{
		// Writes the current time under a single key for all decks, the same key that
		// GetViralCooldownStart reads.
		PlayerPrefsUtil.SetString("_ViralLockTime", UnbiasedTime.Instance.Now().Ticks.ToString());
	}

	public static DateTime GetViralCooldownStart()
	{
		string longString = PlayerPrefsUtil.GetString("_ViralLockTime");

		long ticks = 0;
		// If nothing was stored, parsing fails and ticks stay 0. The cooldown then ends 24 hours
		// after DateTime(0), so IsViralCooldown is false.
		long.TryParse( longString, out ticks );
		var startTime = new DateTime(ticks);
		return startTime;
	}

	public static DateTime GetViralCooldownEnd()
	{
		return GetViralCooldownStart().AddHours(24);
	}

	public static bool IsViralCooldown()
	{
		if( UnbiasedTime.Instance.Now().Ticks < GetViralCooldownEnd().Ticks )
			return true;

		return false;
	}

	public string[] GetShuffledStringArray()
	{
		// Binds this instance's used set to the one stored for its titleName. AddWord calls made
		// before the first call here go into a private set, which is then replaced.
		if(s_usedWords.ContainsKey(titleName))
		{
			m_usedWords = s_usedWords[titleName];
		}
		else
		{
			m_usedWords = new Dictionary<string, string>();
			s_usedWords[titleName] = m_usedWords;
		}

		var usedList = new List<string>(m_usedWords.Keys);
		// Except also removes duplicates, so each distinct word appears once in the result.
		List<string> unusedList = words.Except(usedList).ToList();

		usedList = Shuffle(usedList);
		unusedList = Shuffle(unusedList);

		// Puts used cards after the unused ones
		unusedList.AddRange(usedList);

		string[] rawStrings = new string[unusedList.Count];
		unusedList.CopyTo(rawStrings);
		return rawStrings;
	}

	/// <summary>
	/// Used words per titleName, shared by all instances while the process runs and never saved.
	/// </summary>
	static Dictionary<string, Dictionary<string, string>> s_usedWords = new Dictionary<string, Dictionary<string, string>>();

	Dictionary<string, string> m_usedWords = new Dictionary<string, string>();

	/// <summary>
	/// Shuffles the list in place and returns the same list. Each position from the end is swapped
	/// with a random index at or below it. For 3 items, n=3 picks k in 0..2 and swaps it with index
	/// 2, then n=2 picks k in 0..1 and swaps it with index 1.
	/// </summary>
	List<string> Shuffle(List<string> p_list)
	{
		int n = p_list.Count;
		while (n > 1)
		{
			 int k = UnityEngine.Random.Range(0,n);
			 n--;
			 string temp = p_list[n];
			 p_list[n] = p_list[k];
			 p_list[k] = temp;
		}

		return p_list;
	}

	public void AddWord(string p_string)
	{
		// Marking a word that is already used ends the cycle. The set is cleared, and only this
		// word stays marked.
		if( m_usedWords.ContainsKey( p_string ) )
		{
			m_usedWords.Clear();
		}

		m_usedWords.Add( p_string, p_string );
	}

	public void AddAudioOverride(string path, AudioClip clip) {
		if (!m_audioOverrides.ContainsKey(path)) {
			m_audioOverrides.Add(path, clip);
		}
	}

	public AudioClip GetAudioOverride(string path) {
		// The lookup key ends in categoryId, but AddAudioOverride stores the path as given.
		// Callers must add entries under the path followed by categoryId for them to be found.
		path += categoryId;
		if (!m_audioOverrides.ContainsKey(path)) {
			return null;
		}
		return m_audioOverrides[path];
	}

	public void AddSpriteOverride(string path, Sprite sprite) {
		if (!m_spriteOverrides.ContainsKey(path)) {
			m_spriteOverrides.Add(path, sprite);
		}
	}

	public Sprite GetSpriteOverride(string path) {
		// Same key rule as GetAudioOverride.
		path += categoryId;
		if (!m_spriteOverrides.ContainsKey(path)) {
			return null;
		}
		return m_spriteOverrides[path];
	}

	//get asset bundle version by default, so all IDs besides deckids are errors
	public int GetAssetBundleVersion() {
		int version = GetAssetBundleVersion(categoryId);
		return version;
	}

	//set asset bundle version by default, so again ids must be deckids
	public void SetAssetBundleVersion(int p_version) {
		// Stored under categoryId followed by _assetBundleVersion, the key the static getter
		// reads, which returns 0 when unset.
		PlayerPrefsUtil.SetInt(categoryId + "_assetBundleVersion", p_version);
	}

	public static int GetAssetBundleVersion(string p_deckId) {
		int version = PlayerPrefsUtil.GetInt(p_deckId + "_assetBundleVersion", 0);
		return version;
	}

}
