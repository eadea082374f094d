/*
 * Checks the deck database that DeckManager keeps in a data folder. Each test starts from fresh
 * data through TestStart.FreshData and builds a manager with Start. It then changes decks through
 * the add, update, unlock, lock and remove calls. Calling Start again on the same folder shows
 * what the manager saved. The tests cover copying the sheet rows, turning IAP decks into Loot,
 * release flags in release and debug builds, the availability and unlock filters, and lookup by
 * unlock code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DeckDatabaseTests
{
    /// <summary>
    /// A start of the game as far as the deck database goes; the data folder is kept.
    /// </summary>
    private static DeckManager Start(bool p_debugBuild = false)
    {
        EngineHost.Reset();
        EngineHost.BeginScene("Main");
        DeckManager manager = new GameObject("DeckManager").AddComponent<DeckManager>();
        manager.deckAssetData = new DeckManager.DeckAssetData[0];
        manager.debugBuild = p_debugBuild;
        EngineHost.EndScene();
        return manager;
    }

    /// <summary>
    /// Fills every field the test does not care about from p_id. For example, the id category_later
    /// gives the title category_laterAnalytics and the display name "category_later deck". Every
    /// deck gets a music ratio of 1, 60 seconds per round and the words one and two; only the type,
    /// store id, release flag and unlock code vary.
    /// </summary>
    private static void Add(DeckManager p_manager, string p_id, string p_type, string p_storeId = "", string p_releaseFlag = "", string p_unlockCode = "")
    {
        p_manager.AddDeckData(p_id, p_id + "Analytics", p_id + " deck", "About " + p_id, p_type, 1f, 60, p_storeId, "", "", false,
            "", "", "", new List<string> { "one", "two" }, p_releaseFlag, false, p_unlockCode);
    }

    /// <summary>
    /// A fresh start has one deck per sheet row, with the display name, music ratio, round time and
    /// words copied from that row, plus the mystery deck. The IAP deck added afterwards keeps its
    /// type across a restart. ResetDatabase seeds the sheet again, and category_eighties then reads
    /// Loot.
    /// </summary>
    [Fact]
    public void SheetRowsAreCopiedAndLegacyIapDecksTurnToLootOnlyOnce()
    {
        TestStart.FreshData("deckdb-");
        DeckManager manager = Start();
        Assert.Equal(Google2u.SetData.Instance.rowNames.Length, manager.GetDeckIds().Count);
        CharadesSetData garvalin = manager.GetDeckByName("category_garvalin");
        Google2u.SetDataRow row = Google2u.SetData.Instance.GetRow("category_garvalin");
        // The tuple checks three copied fields in one assertion: _MusicVolume lands in
        // categoryMusicRatio and _RoundTime in timePerRound.
        Assert.Equal((row._DisplayName, row._MusicVolume, row._RoundTime), (garvalin.displayName, garvalin.categoryMusicRatio, garvalin.timePerRound));
        Assert.Equal(row._Words, garvalin.words);
        Assert.Equal("Mystery Deck", manager.GetDeckByName(Constants.MYSTERY_DECK_ID).displayName);

        // An IAP deck added later stays IAP on the next start.
        Add(manager, "category_later", "IAP", "deck_later");
        // Start rebuilds the manager on the same folder, so the deck added above must come back
        // from saved data.
        manager = Start();
        Assert.Equal("IAP", manager.GetDeckByName("category_later").deckType);

        // A reset reseeds the sheet and runs the migration again.
        manager.ResetDatabase();
        Assert.Equal("Loot", manager.GetDeckByName("category_eighties").deckType);
    }

    /// <summary>
    /// Quotes and apostrophes in the text, a music ratio of 0.75 and 45 seconds per round survive
    /// the add. Words are trimmed and empty entries dropped, so " cat", "dog ", "" and "bird"
    /// become cat, dog and bird. The ad start text is parsed into adStartTime.
    /// </summary>
    [Fact]
    public void DecksAreAddedUpdatedAndRemoved()
    {
        TestStart.FreshData("deckdb-");
        DeckManager manager = Start();

        manager.AddDeckData("category_quotes", "Quotes", "Mom's \"Best\" Deck", "It's 'quoted'", "Free", 0.75f, 45, "store_quotes",
            "streaks", "icon", true, "music", "stinger", "", new List<string> { " cat", "dog ", "", "bird" }, "published", true,
            "", "http://news.example", "2030-01-01T10:00", "2030-02-01T10:00");
        CharadesSetData deck = manager.GetDeckByName("category_quotes");
        Assert.Equal("Mom's \"Best\" Deck", deck.displayName);
        Assert.Equal("It's 'quoted'", deck.description);
        Assert.Equal("Quotes", deck.titleName);
        Assert.Equal(0.75f, deck.categoryMusicRatio);
        Assert.Equal(45, deck.timePerRound);
        Assert.Equal("store_quotes", deck.storeId);
        Assert.Equal("streaks", deck.streakSet);
        Assert.True(deck.isLeet);
        Assert.True(deck.isAdult);
        Assert.Equal("published", deck.releaseFlag);
        Assert.Equal(new List<string> { "cat", "dog", "bird" }, deck.words);
        Assert.Equal(new DateTime(2030, 1, 1, 10, 0, 0), deck.adStartTime);

        // A new start reads the same row back.
        manager = Start();
        Assert.Equal("It's 'quoted'", manager.GetDeckByName("category_quotes").description);

        // UpdateDeckData puts a new object in place of the deck, so the earlier reference deck is
        // not the one GetDeckByName now returns. Leet and adult both go back to false, and
        // adEndTime reads as the zero DateTime.
        manager.UpdateDeckData("category_quotes", "Loot", "New words", "Renamed", false, 1f, "", "", 90,
            new List<string> { "x", "y" }, "Quotes2", "", "", "", "", "", false);
        CharadesSetData updated = manager.GetDeckByName("category_quotes");
        Assert.NotSame(deck, updated);
        Assert.Equal("Loot", updated.deckType);
        Assert.Equal("Renamed", updated.displayName);
        Assert.Equal(90, updated.timePerRound);
        Assert.False(updated.isLeet);
        Assert.False(updated.isAdult);
        Assert.Equal(new List<string> { "x", "y" }, updated.words);
        Assert.Equal(new DateTime(0), updated.adEndTime);

        // RemoveDeck takes effect at once, without a restart, in every lookup checked below.
        manager.RemoveDeck("category_quotes");
        Assert.False(manager.doesDeckExist("category_quotes"));
        Assert.Null(manager.GetDeckByName("category_quotes"));
        Assert.DoesNotContain("category_quotes", manager.GetDeckIds());
    }

    /// <summary>
    /// Seven decks share one store id and differ only in their release flag. A release build lists
    /// published, published-new and the empty flag. A debug build also lists dev-only and qa.
    /// Neither build lists unfinished or expired.
    /// </summary>
    [Fact]
    public void ReleaseFlagsDependOnTheBuild()
    {
        TestStart.FreshData("deckdb-");
        DeckManager manager = Start();
        string[] flags = { "published", "published-new", "", "dev-only", "qa", "unfinished", "expired" };
        foreach (string flag in flags)
        {
            Add(manager, "flag_" + flag, "Free", "shared_store", flag);
        }

        List<string> release = manager.GetDeckIds();
        Assert.Contains("flag_published", release);
        Assert.Contains("flag_published-new", release);
        // The empty flag gives the id flag_, and that deck counts as released.
        Assert.Contains("flag_", release);
        Assert.DoesNotContain("flag_dev-only", release);
        Assert.DoesNotContain("flag_qa", release);
        Assert.DoesNotContain("flag_unfinished", release);
        Assert.DoesNotContain("flag_expired", release);
        Assert.False(manager.IsDeckAvailable("flag_dev-only"));

        // Start(true) reads the same folder back with debugBuild set; the decks are not added a
        // second time.
        manager = Start(true);
        List<string> debug = manager.GetDeckIds();
        Assert.Contains("flag_published", debug);
        Assert.Contains("flag_dev-only", debug);
        Assert.Contains("flag_qa", debug);
        Assert.DoesNotContain("flag_unfinished", debug);
        Assert.DoesNotContain("flag_expired", debug);
        Assert.True(manager.IsDeckAvailable("flag_qa"));

        // Of the decks sharing a store id, the first one this build may show.
        manager.RemoveDeck("flag_published");
        manager.RemoveDeck("flag_published-new");
        manager.RemoveDeck("flag_");
        // With the three release-visible decks gone, the debug build's first match for the shared
        // store id is flag_dev-only. A release build may show none of the remaining decks, so the
        // lookup gives null.
        Assert.Equal("flag_dev-only", manager.GetDeckByStoreId("shared_store").categoryId);
        manager = Start();
        Assert.Null(manager.GetDeckByStoreId("shared_store"));
    }

    [Fact]
    public void FiltersFollowUnlocksAndLocks()
    {
        TestStart.FreshData("deckdb-");
        DeckManager manager = Start();
        Add(manager, "category_hidden", "Loot", "", "dev-only");
        manager.UnlockDeck("category_hidden");
        // category_nope names no deck and is dropped by both filters. Each filter edits its list
        // in place, so every call gets its own copy of decks.
        var decks = new List<string> { "category_charades", "category_famous", "category_monsters", "category_eighties", "category_hidden", "category_nope" };

        List<string> available = new List<string>(decks);
        manager.FilterDecksByAvailability(available, true);
        // category_hidden counts as unavailable in this release build even though it is unlocked,
        // because it carries the dev-only flag.
        Assert.Equal(new List<string> { "category_charades" }, available);
        List<string> unavailable = new List<string>(decks);
        manager.FilterDecksByAvailability(unavailable, false);
        Assert.Equal(new List<string> { "category_famous", "category_monsters", "category_eighties", "category_hidden" }, unavailable);

        // Unlocked by id, and bought by store id, which makes a deck available but not unlocked.
        manager.UnlockDeck("category_famous");
        // A true PlayerPrefs bool under deck_eighties marks that store id as bought; the next
        // Start reads it.
        PlayerPrefsUtil.SetBool("deck_eighties", true);
        manager = Start();
        Assert.True(manager.GetDeckUnlocked("category_famous"));
        Assert.True(manager.IsDeckAvailable("category_famous"));
        Assert.True(manager.IsDeckAvailable("category_eighties"));
        Assert.False(manager.GetDeckUnlocked("category_eighties"));
        Assert.False(manager.IsDeckAvailable("category_hidden"));

        List<string> unlocked = new List<string>(decks);
        manager.FilterDecksByUnlocked(unlocked, true);
        Assert.Equal(new List<string> { "category_famous" }, unlocked);
        List<string> locked = new List<string>(decks);
        manager.FilterDecksByUnlocked(locked, false);
        // category_hidden is in neither unlock list. category_charades is among the locked decks
        // even though it is available, so available and unlocked are separate states.
        Assert.Equal(new List<string> { "category_charades", "category_monsters", "category_eighties" }, locked);

        // After LockDeck and a restart, category_famous is neither unlocked nor available.
        manager.LockDeck("category_famous");
        manager = Start();
        Assert.False(manager.GetDeckUnlocked("category_famous"));
        Assert.False(manager.IsDeckAvailable("category_famous"));
    }

    /// <summary>
    /// Codes are matched in lower case, so the stored SpOoKy is found by spooky, and the apostrophe
    /// in O'Neil works too. An unknown, empty or null code gives string.Empty rather than null.
    /// </summary>
    [Fact]
    public void DecksAreFoundByTheirLowerCaseUnlockCode()
    {
        TestStart.FreshData("deckdb-");
        DeckManager manager = Start();
        Add(manager, "category_spooky", "Loot", "", "", "SpOoKy");
        Add(manager, "category_irish", "Loot", "", "", "O'Neil");

        Assert.Equal("category_spooky", manager.GetDeckByCode("spooky"));
        Assert.Equal("category_irish", manager.GetDeckByCode("o'neil"));
        Assert.Equal(string.Empty, manager.GetDeckByCode("ghost"));
        Assert.Equal(string.Empty, manager.GetDeckByCode(string.Empty));
        Assert.Equal(string.Empty, manager.GetDeckByCode(null));

        // The last argument sets a new code, Trick. After the update, the old code no longer finds
        // the deck and trick does.
        manager.UpdateDeckData("category_spooky", "Loot", "", "Spooky", false, 1f, "", "", 60, new List<string> { "boo" },
            "Spooky", "", "", "", "", "", false, "Trick");
        Assert.Equal(string.Empty, manager.GetDeckByCode("spooky"));
        Assert.Equal("category_spooky", manager.GetDeckByCode("trick"));
    }
}
