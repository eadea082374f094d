using System;
using System.Collections.Generic;
using System.Linq;

//literal array of what comes back from the contentful object
//source specifies where it came from
//setsapi - it comes from a private file contentful uploads to google cloud, that provides all the contents
//contentful - straight from contentful, since this is private information it's provided in a temporary url
//the key to that being in the backend .config

//this is convenient to load into memory and then convert to a CharadesSetData
//but they aren't exactly the same thing
//because Contentful stores a lot of irrelevant metadata, this is entirely used to convert to CharadesSetData
public class DeckDataVO
{
	public DeckSysDataVO sys;
	public DeckFieldsDataVO fields;

	/// <summary>
	/// A missing "sys" or "fields" section leaves that object built but with unset values, so
	/// callers can read its members without a null check on the object.
	/// </summary>
	public void InitFromJSONObject(Dictionary<string, object> jsonObj)
	{
		sys = new DeckSysDataVO();
		fields = new DeckFieldsDataVO();

		if (jsonObj.ContainsKey("sys"))
		{
			sys.InitFromJSONObject(jsonObj["sys"] as Dictionary<string, object>);
		}

		if (jsonObj.ContainsKey("fields"))
		{
			fields.InitFromJSONObject(jsonObj["fields"] as Dictionary<string, object>);
		}
	}

	//ticks effectively are how we know a particular deck is up to date
	public long GetLastUpdateTicks()
	{
		// A tick count exceeds the int range, so it is kept as text. long.Parse throws if the
		// stored text is not a number. With nothing stored it reads 0, so any dated entry looks
		// newer.
		string longRepresentationOfUpdate = PlayerPrefsUtil.GetString(fields.deckId + "_updatedTicks", "0");
		long ticks = long.Parse(longRepresentationOfUpdate);
		return ticks;
	}

	public int GetAssetBundleVersion() {
		int version = PlayerPrefsUtil.GetInt (fields.deckId + "_assetBundleVersion", 0);
		return version;
	}

	/// <summary>
	/// The Android bundle name is checked on every platform. A moddate newer than the stored ticks,
	/// with a bundle name set, means an update. With no bundle name, wasDownloaded stays true and
	/// the result is false. The cache check uses the version stored for this deck id, so a bundle
	/// cached under another version counts as not downloaded.
	/// </summary>
	public bool AssetBundleNeedsUpdate()
	{
		bool dowNeedToUpdateBasedOnDate = fields.modDateDateTime.Ticks > GetLastUpdateTicks ();
		string platformAsset = string.Empty;
		bool assetExists = !string.IsNullOrEmpty( fields.assetBundle_Android );
		platformAsset = fields.assetBundle_Android;


		bool wasDownloaded = true;
		if (assetExists)
		{
			wasDownloaded = UnityEngine.Caching.IsVersionCached (platformAsset, CharadesSetData.GetAssetBundleVersion( fields.deckId ));
		}

		//we need to redownload if the mod date is past the date of the last ticks
		//but it also should be able to check if the bundle was properly cached (i.e. all of its files were there)
		//if it was not, then it needs a re-download
		return (dowNeedToUpdateBasedOnDate && assetExists) || !wasDownloaded;
	}

	/// <summary>
	/// Read back by GetLastUpdateTicks and compared against modDateDateTime to decide whether the
	/// deck is current.
	/// </summary>
	public void SetLastUpdatedTicks( long p_ticks )
	{
		PlayerPrefsUtil.SetString( fields.deckId + "_updatedTicks", p_ticks.ToString() );
	}

	/// <summary>
	/// Same preference key as CharadesSetData.SetAssetBundleVersion, which the cache check in
	/// AssetBundleNeedsUpdate reads.
	/// </summary>
	public void SetAssetBundleVersion(int p_version) {
		PlayerPrefsUtil.SetInt( fields.deckId + "_assetBundleVersion", p_version );
	}
}

//the "Sys" structure of the Contentful vo
public class DeckSysDataVO
{
	public DeckSysDataVO()
	{
	}

	public string id { get; private set; }
	public string type { get; private set; }
	public string createdAt { get; private set; }
	public string updatedAt { get; private set; }

	public DateTime createdAtDateTime { get; private set; }
	public DateTime updatedAtDateTime { get; private set; }

	public int revision { get; private set; }
	public string locale { get; private set; }

	/// <summary>
	/// A missing revision reads as 0. Timestamps are kept both as the raw text and as converted
	/// DateTime values.
	/// </summary>
	public void InitFromJSONObject(Dictionary<string, object> sysData)
	{
		id = DictionaryHelperUtil.GetDictString(sysData, "id");
		type = DictionaryHelperUtil.GetDictString(sysData, "type");
		createdAt = DictionaryHelperUtil.GetDictString(sysData, "createdAt");
		updatedAt = DictionaryHelperUtil.GetDictString(sysData, "updatedAt");
		revision = DictionaryHelperUtil.GetDictInt(sysData, "revision", 0);
		locale = DictionaryHelperUtil.GetDictString(sysData, "locale");

		createdAtDateTime = TimeFormatter.ConvertJavaTimestamp( createdAt );
		updatedAtDateTime = TimeFormatter.ConvertJavaTimestamp( updatedAt );
	}
}

//Contentful's "Fields" of the Charade Set Entry
public class DeckFieldsDataVO
{
	public DeckFieldsDataVO () {
	}
	//the name of the deck, i.e. 80's Movies, Random Predictions
	//mapped to the card back
	public string deckName { get; private set; }

	//contentFullId
	public string deckId { get; private set; }

	public string analyticsId { get; private set; }

	//release flag, which client has to be defined as or higher to access this deck
	public string releaseFlag { get; private set; }

	//description of the deck, which might be captions or just description text
	public string description { get; private set; }

	//id on the store, if it's an iap item
	public string storeId { get; private set; }

	//if lootsystem is being used to unlock the deck
	public bool lootSystem { get; private set; }

	//if it's an iap item
	public bool isIAP { get; private set; }

	//if it's a l33t item of an iap item
	public bool isLeet { get; private set; }

	//if it's adult content that has to be behind an age gate
	public bool isAdult { get; private set; }

	// hiding
	public bool isHidden { get; private set; }

	//the filename of the asset bundle
	public string assetBundle_iOS { get; private set; }
	public string assetBundle_Android { get; private set; }

	//a special field for a special instance of something unlockable
	public string unlockCode { get; private set; }


	//sound volume
	public float musicVolumeOverride { get; private set; }

	//round time - sadly not character limit
	public float roundTimeOverride { get; private set; }

	//last modification - type DateCarbon date, but in string format
	public string modDate { get; private set; }
	//the deserialized version
	public DateTime modDateDateTime { get; private set; }

	//start date
	public string startDate { get; private set; }
	//ending date
	public string endDate { get; private set; }

	//start date
	public DateTime startDateTime { get; private set; }
	//ending date
	public DateTime endDateTime { get; private set; }

	//ads have another date field, esp since for current ads it's important to have a unique field
	public string adStartDate { get; private set; }
	public string adEndDate { get; private set; }

	//ads let you have specialized start and end dates as well
	public DateTime adStartDateTime { get; private set; }
	public DateTime adEndDateTime { get; private set; }

	//ad URL to link to
	public string adURL { get; private set; }

	//ad text
	public string adText { get; private set; }
	

	//if the deck gets locked on a new version
	public bool doLockOnNewVersion { get; private set; }

	/// <summary>
	/// Always the Android bundle name, whatever platform is running.
	/// </summary>
	public string platformAssetBundlePath {
		get {
			return assetBundle_Android;
		}
	}

	//the word list of the deck
	public List<string> words;

	//the vo is full of a ton of extra garbage in the data distribution crap, but basically just let that sit there
	public void InitFromJSONObject(Dictionary<string, object> fieldsData)
	{
		deckName = DictionaryHelperUtil.GetDictString( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "deckname" ), "en-US" );

		description = DictionaryHelperUtil.GetDictString( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "description" ), "en-US" );
		analyticsId = DictionaryHelperUtil.GetDictString( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "analyticsId" ), "en-US" );
		deckId = DictionaryHelperUtil.GetDictString( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "deckId" ), "en-US" );
		releaseFlag = DictionaryHelperUtil.GetDictString( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "releaseFlag" ), "en-US" );
		storeId = DictionaryHelperUtil.GetDictString( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "iapStoreId" ), "en-US" );
		lootSystem = DictionaryHelperUtil.GetDictValue<bool>( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "lootSystem" ), "en-US", false );
		isIAP = DictionaryHelperUtil.GetDictValue<bool>( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "iap" ), "en-US", false );
		isLeet = DictionaryHelperUtil.GetDictValue<bool>( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "l33t" ), "en-US", false );
		isAdult = DictionaryHelperUtil.GetDictValue<bool>( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "adult" ), "en-US", false );

		isHidden = DictionaryHelperUtil.GetDictValue<bool>( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "isHidden" ), "en-US", false);
		musicVolumeOverride = DictionaryHelperUtil.GetDictFloat( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "soundVolume" ), "en-US", 1f );
		roundTimeOverride = DictionaryHelperUtil.GetDictInt( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "roundTime" ), "en-US", 60 );

		modDate = DictionaryHelperUtil.GetDictString( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "moddate" ), "en-US" );
		modDateDateTime = TimeFormatter.ConvertTimeStampyyyyMMddTHHmmZ( modDate );

		startDate = DictionaryHelperUtil.GetDictString( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "startTime" ), "en-US");
		endDate = DictionaryHelperUtil.GetDictString( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "endTime" ), "en-US");

		// Empty start or end text becomes DateTime(0) instead of being converted.
		startDateTime = string.IsNullOrEmpty( startDate ) ? new DateTime( 0 ) : TimeFormatter.ConvertTimeStampyyyyMMddTHHmmZ( startDate );
		endDateTime = string.IsNullOrEmpty( endDate ) ? new DateTime( 0 ) : TimeFormatter.ConvertTimeStampyyyyMMddTHHmmZ( endDate );
		unlockCode = DictionaryHelperUtil.GetDictString( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "unlockCode" ), "en-US" );

		var contentFulTete = DictionaryHelperUtil.GetDictString( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "wordList" ), "en-US" );
		// Splits on line breaks and drops the blank lines, so "a\r\nb\n" gives "a" and "b".
		words = contentFulTete.Split( "\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries ).ToList();


		assetBundle_iOS = DictionaryHelperUtil.GetDictString( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "assetbundle_ios" ), "en-US" );
		assetBundle_Android = DictionaryHelperUtil.GetDictString( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "assetbundle_android" ), "en-US" );

		adStartDate = DictionaryHelperUtil.GetDictString( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "newsStartDate" ), "en-US");
		adEndDate = DictionaryHelperUtil.GetDictString( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "newsEndDate" ), "en-US");

		adURL = DictionaryHelperUtil.GetDictString( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "newsUrl" ), "en-US");
		adStartDateTime = string.IsNullOrEmpty( adStartDate ) ? new DateTime( 0 ) : TimeFormatter.ConvertTimeStampyyyyMMddTHHmmZ( adStartDate );
		adEndDateTime = string.IsNullOrEmpty( adEndDate ) ? new DateTime( 0 ) : TimeFormatter.ConvertTimeStampyyyyMMddTHHmmZ( adEndDate );

		doLockOnNewVersion = DictionaryHelperUtil.GetDictValue<bool>( DictionaryHelperUtil.GetNextJsonLevel( fieldsData, "lockOnUpgrade" ), "en-US", false );
	}
}
