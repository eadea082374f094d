using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Content sync from the Contentful stand-in on a loopback port, over a copy of its example data:
/// the start's Main scene on a second start, the deck list shown, its sync 5 seconds later.
/// </summary>
public class ContentSyncTests : IDisposable
{
    /// <summary>
    /// The server's copy of the data. Tests edit it freely, so the files in the build output stay
    /// unchanged for the next test.
    /// </summary>
    private readonly string m_data = Directory.CreateTempSubdirectory("sync-data-").FullName;
    /// <summary>
    /// Handed to TestStart.Reset and deleted with the data in Dispose.
    /// </summary>
    private readonly string m_dir = Directory.CreateTempSubdirectory("sync-").FullName;
    private ContentfulServer m_server;
    private GameHost m_host;
    /// <summary>
    /// Captured at construction so Dispose can restore the culture after a test swaps in one with a
    /// decimal comma.
    /// </summary>
    private CultureInfo m_culture = CultureInfo.CurrentCulture;

    public ContentSyncTests()
    {
        // Copied with relative paths kept, so the server finds the same entries/ and bundles/
        // layout as in the build output.
        string from = Path.Combine(AppContext.BaseDirectory, "ContentfulData");
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(m_data, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
    }

    public void Dispose()
    {
        // Restored before the folders are deleted, so a failure there cannot leave the comma
        // culture in place for later tests.
        CultureInfo.CurrentCulture = m_culture;
        m_server?.Stop();
        Directory.Delete(m_data, true);
        Directory.Delete(m_dir, true);
    }

    private void Start(int p_pageSize = 100)
    {
        // The server is given port 0, and ServerHosts reads its actual port back from
        // m_server.port. A page size of 1 makes each entry a page of its own.
        m_server = new ContentfulServer(m_data, 0, p_pageSize);
        m_server.Start();
        TestStart.Reset(m_dir, ServerHosts());
        // The first game was played before.
        PlayerPrefsUtil.SetInt("_NUM_GAMES_ENDED", 1);
        m_host = new GameHost(false, false);
        Sync();
    }

    /// <summary>
    /// WWW_HOSTS sending the content and bundle hosts to the stand-in.
    /// </summary>
    private string ServerHosts()
    {
        return "cdn.contentful.com=127.0.0.1:" + m_server.port + ",bundles.example.com=127.0.0.1:" + m_server.port;
    }

    /// <summary>
    /// Shows the deck list, which checks the server 5 seconds later.
    /// </summary>
    private void Sync()
    {
        // Waiting 8 seconds covers the 5-second delay before the check plus the download. WWW
        // replies arrive in the frame that asks for them, so nothing else needs to be waited on.
        Do("show MainMenu", "show CategorySelectScreen", "wait 8");
    }

    private string Do(params string[] p_lines)
    {
        // Runs the lines in order on the same host and joins their outputs, so a test can search
        // everything the commands printed.
        return string.Concat(p_lines.Select(m_host.Execute));
    }

    /// <summary>
    /// A network's sign-in page on a loopback port: every request gets the same HTML page.
    /// </summary>
    private static HttpListener SignInPage(out int p_port)
    {
        // Every request gets the page with a success status, so the client gets a reply that is
        // not JSON instead of a network error.
        p_port = ContentfulServer.FreePort();
        var page = new HttpListener();
        page.Prefixes.Add("http://127.0.0.1:" + p_port + "/");
        page.Start();
        new Thread(() =>
        {
            try
            {
                // The loop ends only when GetContext throws because the listener has been stopped
                // or disposed. The caught exception types cover those cases, and IsBackground
                // keeps the thread from holding the process open.
                while (true)
                {
                    HttpListenerContext context = page.GetContext();
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("<html>Sign in to use this network</html>"));
                    context.Response.Close();
                }
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
        }) { IsBackground = true }.Start();
        return page;
    }

    private static string[] Listed()
    {
        // Only buttons under the deck list count, so a deck button found elsewhere in the scene
        // does not make a deck listed.
        return UnityEngine.Object.FindObjectsOfType<PickCategoryButton>().Where(b => b.GetComponentInParent<SelectCategoryScreen>() != null).Select(b => b.file).ToArray();
    }

    private static CharadesSetData Deck(string p_id)
    {
        return DeckManager.instance.GetDeckByName(p_id);
    }

    [Fact]
    public void NewDecksArriveAndTheFreeOneIsUnlocked()
    {
        // The device writes numbers with a decimal comma.
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        CultureInfo.CurrentCulture = comma;
        Start();
        Assert.Equal("Outer Space", Deck("outer_space").displayName);
        // 0.8 must come through as the number in the data even though the current culture reads
        // "0.8" differently.
        Assert.Equal(0.8f, Deck("outer_space").categoryMusicRatio);
        Assert.Equal(10, Deck("outer_space").words.Count);
        Assert.Equal("Loot", Deck("kitchen_gadgets").deckType);
        Assert.Equal(45, Deck("kitchen_gadgets").timePerRound);
        Assert.Equal("IAP", Deck("movie_monsters").deckType);
        // Of these three decks, only the free one is unlocked after the first sync. The Loot and
        // IAP decks stay locked.
        Assert.True(DeckManager.instance.GetDeckUnlocked("outer_space"));
        Assert.False(DeckManager.instance.GetDeckUnlocked("kitchen_gadgets"));
        Assert.False(DeckManager.instance.GetDeckUnlocked("movie_monsters"));
        Assert.Contains("outer_space", Listed());
        Assert.DoesNotContain("kitchen_gadgets", Listed());
        // The progress bar followed the bundle's download to the end.
        Assert.Equal(1f, UnityEngine.Object.FindObjectOfType<DownloadDataAnimBar>().sliderBar.value);
    }

    [Fact]
    public void UpdatedAndRemovedEntriesChangeTheirDecksOnTheNextSync()
    {
        Start();
        // The first icon is 16 pixels wide. After the sync it must be 32, the width of the
        // background image copied over it.
        Assert.Equal(16, Deck("outer_space").deckIcon.texture.width);
        // A new moddate brings the bundle anew: here a wider icon.
        string space = Path.Combine(m_data, "entries", "4hSpaceDeck01.json");
        // Removing "Saturn\n" takes the word out of the JSON word list, and the later moddate is
        // what makes the bundle download again.
        File.WriteAllText(space, File.ReadAllText(space).Replace("Outer Space", "Deep Space").Replace("Saturn\\n", "").Replace("\"moddate\": \"2024-05", "\"moddate\": \"2024-06"));
        string bundle = Path.Combine(m_data, "bundles", "outer_space");
        File.Copy(Path.Combine(bundle, "GameBackground_outer_space.png"), Path.Combine(bundle, "DeckIcon_outer_space.png"), true);
        File.Delete(Path.Combine(m_data, "entries", "9mMonsterDeck03.json"));
        // A new entry comes first in the reply, so the updated deck is not the first of its page.
        string kitchen = File.ReadAllText(Path.Combine(m_data, "entries", "6kKitchenDeck02.json"));
        File.WriteAllText(Path.Combine(m_data, "entries", "2kToolDeck04.json"), kitchen.Replace("kitchen_gadgets", "kitchen_tools"));
        Sync();
        Assert.Equal("Deep Space", Deck("outer_space").displayName);
        Assert.DoesNotContain("Saturn", Deck("outer_space").words);
        Assert.Equal(32, Deck("outer_space").deckIcon.texture.width);
        Assert.Equal(1f, UnityEngine.Object.FindObjectOfType<DownloadDataAnimBar>().sliderBar.value);
        Assert.False(DeckManager.instance.doesDeckExist("movie_monsters"));
        // The copied entry has a new id and file name, so kitchen_gadgets must survive next to
        // kitchen_tools.
        Assert.True(DeckManager.instance.doesDeckExist("kitchen_gadgets"));
        // The list is shown again so that its buttons are rebuilt from the synced decks.
        Do("show MainMenu", "show CategorySelectScreen");
        Assert.Contains("Deep Space", Do("screen"));
        Assert.DoesNotContain("movie_monsters", Listed());
    }

    [Fact]
    public void AReplyOfSeveralPagesReachesEveryPage()
    {
        // With one entry per page, seeing all three decks proves that every page was followed.
        Start(1);
        Assert.All(new[] { "outer_space", "kitchen_gadgets", "movie_monsters" }, id => Assert.True(DeckManager.instance.doesDeckExist(id)));
        // The next sync starts from the last page's state: a removal arrives.
        File.Delete(Path.Combine(m_data, "entries", "6kKitchenDeck02.json"));
        Sync();
        Assert.False(DeckManager.instance.doesDeckExist("kitchen_gadgets"));
        Assert.True(DeckManager.instance.doesDeckExist("movie_monsters"));
    }

    [Fact]
    public void AnInitialSyncAnsweredWithAPageKeepsTheDecksAndIsTriedAgain()
    {
        Start();
        // With the server down, the next sync starts over from an initial sync.
        m_server.Stop();
        // This sync meets a stopped server. The next one reaches the sign-in page, which answers
        // successfully but with HTML.
        Sync();
        using (HttpListener page = SignInPage(out int port))
        {
            // Set directly so the content host goes to the sign-in page, while the bundle host is
            // no longer mapped.
            Environment.SetEnvironmentVariable("WWW_HOSTS", "cdn.contentful.com=127.0.0.1:" + port);
            Sync();
        }
        Assert.True(DeckManager.instance.doesDeckExist("outer_space"));
        Assert.True(DeckManager.instance.GetDeckUnlocked("outer_space"));

        string space = Path.Combine(m_data, "entries", "4hSpaceDeck01.json");
        File.WriteAllText(space, File.ReadAllText(space).Replace("Outer Space", "Deep Space"));
        // A new server on its own port. ServerHosts reads that port, so WWW_HOSTS must be set
        // again after it.
        m_server = new ContentfulServer(m_data);
        m_server.Start();
        Environment.SetEnvironmentVariable("WWW_HOSTS", ServerHosts());
        Sync();
        Assert.Equal("Deep Space", Deck("outer_space").displayName);
    }

    [Fact]
    public void ARemovedDecksButtonStillOpensTheDescription()
    {
        Start();
        // The deck list is not shown again after this sync, so the removed deck's button is still
        // there to click.
        File.Delete(Path.Combine(m_data, "entries", "9mMonsterDeck03.json"));
        Sync();
        Assert.False(DeckManager.instance.doesDeckExist("movie_monsters"));
        Assert.DoesNotContain("Exception", Do("click movie_monsters", "wait 1"));
        Assert.Equal("CategoryDescriptionScreen", UIScreenManager.Instance.GetActiveScreenName());
    }

    [Fact]
    public void TheBundlesOverridesReachTheDeckAndTheRound()
    {
        Start();
        Assert.Equal("DeckIcon_outer_space", Deck("outer_space").deckIcon.name);
        // Opens the deck and starts a round, so the bundle's overrides are checked both on the
        // deck and in the round's view.
        Do("click outer_space", "wait 1", "click Play", "wait 1");
        CharadesSetData deck = Deck("outer_space");
        AudioClip pass = deck.GetAudioOverride("PassSFX_");
        Assert.Equal("PassSFX_outer_space", pass.name);
        Assert.Equal("GameBackground_outer_space", UnityEngine.Object.FindObjectOfType<CharadesGameView>().backgroundOverride.sprite.name);

        Do("tilt level", "wait 8", "tilt pass", "wait 0.2");
        // The pass tilt must play the deck's own pass sound on one of SoundManager's AudioSources.
        Assert.Contains(SoundManager.instance.GetComponents<AudioSource>(), s => s.clip == pass);
        Do("tilt level", "wait 1", "tilt pass", "wait 1", "tilt level", "wait 1", "tilt pass", "wait 0.2");
        // After these tilts exactly one popup is not happy. Its image and its only sound must come
        // from the deck's bundle.
        CharadesPopupChar sad = UnityEngine.Object.FindObjectsOfType<CharadesPopupChar>().Single(p => !p.isHappy);
        Assert.Equal("PopupSad_outer_space", sad.targetImage.sprite.name);
        Assert.Equal("Groan_outer_space", sad.playSound.randomSounds.Single().name);
    }
}
