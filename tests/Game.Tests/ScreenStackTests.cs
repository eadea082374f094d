/*
 * Tests for UIScreenManager's stack, driven through five LoggingScreen children that the
 * constructor builds under one root. The constructor creates the scene, and one engine step shows
 * A. Each test then calls Show, Back or RemoveSelf. It checks the template objects' activeSelf,
 * the active screen's name, and the shared log of Show, Hide and Regain calls. The log is static,
 * so the constructor clears it, because xUnit builds a new instance for each test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The screen stack's rules: show covers, back uncovers, popups keep the screen below running,
/// showing again moves to the top, fresh screens are made and destroyed, RemoveSelf.
/// </summary>
public class ScreenStackTests
{
    /// <summary>A screen that writes its calls to a shared log.</summary>
    class LoggingScreen : UIScreenStub
    {
        /// <summary>
        /// Shared by every LoggingScreen, including the copies the manager makes for F, so it
        /// records calls on screens the test holds no reference to.
        /// </summary>
        public static List<string> log = new List<string>();

        /// <summary>
        /// Each base call runs before the log entry, so the log order matches the order of the
        /// manager's calls, which the exact sequence asserted later depends on.
        /// </summary>
        public override void Show() { base.Show(); log.Add(name + ".Show"); }
        public override void Hide() { base.Hide(); log.Add(name + ".Hide"); }
        public override void OnRegainActive() { base.OnRegainActive(); log.Add(name + ".Regain"); }
    }

    /// <summary>
    /// Marker has no members and sits only on A. Finding it through GetActiveScreenComponent shows
    /// whether that lookup reaches A: it does not while B covers A, and it does while popup P is on
    /// top.
    /// </summary>
    class Marker : MonoBehaviour
    {
    }

    UIScreenManager m_manager;
    /// <summary>
    /// Holds the objects built here by name. For F the manager shows a copy, so m_objects["F"]
    /// stays inactive.
    /// </summary>
    Dictionary<string, GameObject> m_objects = new Dictionary<string, GameObject>();

    /// <summary>Screens A (first), B and C, popup P and fresh F under one manager; A is shown.</summary>
    public ScreenStackTests()
    {
        TestStart.FreshData("stack-");
        LoggingScreen.log.Clear();
        // The screens are created between BeginScene and EndScene, and the following Step runs the
        // first frame, after which A is active and has logged A.Show.
        EngineHost.BeginScene("ScreenStack");
        GameObject root = new GameObject("Screens");
        m_manager = root.AddComponent<UIScreenManager>();
        m_manager.firstScreen = "A";
        foreach (string name in new[] { "A", "B", "C", "P", "F" })
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(root.transform);
            LoggingScreen screen = go.AddComponent<LoggingScreen>();
            // Only P is a popup and only F is fresh.
            screen.isPopup = name == "P";
            screen.freshOnShow = name == "F";
            m_objects[name] = go;
        }
        m_objects["A"].AddComponent<Marker>();
        EngineHost.EndScene();
        EngineHost.Step();
    }

    /// <summary>
    /// Reads the object built in the constructor, never a fresh copy.
    /// </summary>
    bool Active(string name)
    {
        return m_objects[name].activeSelf;
    }

    [Fact]
    public void ShowCoversTheScreenAndBackUncoversIt()
    {
        Assert.Equal("A", m_manager.GetActiveScreenName());
        Assert.True(Active("A"));
        Assert.False(Active("B"));

        m_manager.Show("B");
        Assert.Equal("B", m_manager.GetActiveScreenName());
        Assert.False(Active("A"));
        Assert.True(Active("B"));
        Assert.True(m_manager.ScreenExistsInStack("A"));
        // Null because A's Marker is not reachable while B covers A.
        Assert.Null(m_manager.GetActiveScreenComponent<Marker>());

        m_manager.Back();
        Assert.Equal("A", m_manager.GetActiveScreenName());
        Assert.True(Active("A"));
        Assert.False(Active("B"));
        Assert.False(m_manager.ScreenExistsInStack("B"));
        // Uncovering A calls OnRegainActive, not Show, so A.Show appears only once.
        Assert.Equal(new[] { "A.Show", "A.Hide", "B.Show", "B.Hide", "A.Regain" }, LoggingScreen.log);

        // The bottom screen stays.
        m_manager.Back();
        // With A alone in the stack, Back leaves it in place.
        Assert.Equal("A", m_manager.GetActiveScreenName());
    }

    [Fact]
    public void PopupLeavesTheScreenBelowRunning()
    {
        m_manager.Show("P");
        Assert.True(Active("A"));
        Assert.True(Active("P"));
        Assert.Equal("P", m_manager.GetActiveScreenName());
        Assert.NotNull(m_manager.GetActiveScreenComponent<Marker>());
        Assert.DoesNotContain("A.Hide", LoggingScreen.log);

        // A full screen over the popup covers both; back brings both again.
        m_manager.Show("B");
        Assert.False(Active("A"));
        Assert.False(Active("P"));
        m_manager.Back();
        Assert.True(Active("A"));
        Assert.True(Active("P"));
        Assert.Equal("P", m_manager.GetActiveScreenName());

        m_manager.Back();
        Assert.True(Active("A"));
        Assert.Equal("A", m_manager.GetActiveScreenName());
        Assert.Equal("A.Regain", LoggingScreen.log[LoggingScreen.log.Count - 1]);
    }

    [Fact]
    public void ShowingAgainMovesTheScreenToTheTop()
    {
        m_manager.Show("B");
        m_manager.Show("C");
        // A already in the stack moves to the top and is shown again. Two Backs then leave B, with
        // A gone.
        m_manager.Show("A");
        Assert.Equal("A", m_manager.GetActiveScreenName());
        Assert.True(Active("A"));
        Assert.False(Active("C"));
        Assert.True(m_manager.ScreenExistsInStack("B"));
        Assert.Equal(2, LoggingScreen.log.FindAll(s => s == "A.Show").Count);

        m_manager.Back();
        Assert.Equal("C", m_manager.GetActiveScreenName());
        m_manager.Back();
        Assert.Equal("B", m_manager.GetActiveScreenName());
        Assert.False(m_manager.ScreenExistsInStack("A"));
    }

    [Fact]
    public void FreshScreensAreMadeOnShowAndDestroyedWhenLeft()
    {
        m_manager.Show("F");
        LoggingScreen first = m_manager.GetActiveScreenComponent<LoggingScreen>();
        // A copy of the template that keeps the name F.
        Assert.NotSame(m_objects["F"], first.gameObject);
        Assert.Equal("F", first.name);
        Assert.False(Active("F"));

        // Shown again after a cover: the old copy goes, a new one comes.
        m_manager.Show("B");
        m_manager.Show("F");
        LoggingScreen second = m_manager.GetActiveScreenComponent<LoggingScreen>();
        // Unity's Destroy takes effect after the frame, so Step must run before the null checks,
        // which use Unity's overloaded equality.
        EngineHost.Step();
        Assert.True(first == null);
        Assert.NotSame(first, second);

        m_manager.Back();
        EngineHost.Step();
        Assert.True(second == null);
        Assert.Equal("B", m_manager.GetActiveScreenName());
        Assert.False(Active("F"));
    }

    [Fact]
    public void RemoveSelfTakesTheScreenOutWhereverItIs()
    {
        m_manager.Show("B");
        m_manager.Show("C");
        UIScreenManager.UIScreen b = m_objects["B"].GetComponent<LoggingScreen>();

        // OnBack of a covered screen does nothing; RemoveSelf takes it out of the middle.
        b.OnBack();
        // OnBack on the covered B left C on top.
        Assert.Equal("C", m_manager.GetActiveScreenName());
        b.RemoveSelf();
        Assert.False(m_manager.ScreenExistsInStack("B"));
        Assert.True(Active("C"));

        m_objects["C"].GetComponent<LoggingScreen>().RemoveSelf();
        Assert.Equal("A", m_manager.GetActiveScreenName());
        // Removing the top screen uncovers A, which ends the log with A.Regain.
        Assert.Equal("A.Regain", LoggingScreen.log[LoggingScreen.log.Count - 1]);
    }
}
