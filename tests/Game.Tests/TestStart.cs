using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What the tests' starts share: a data folder of the test's own, and the engine and the game's
/// statics afresh on it, as in a new process.
/// </summary>
internal static class TestStart
{
    /// <summary>
    /// A new empty data folder, with the engine reset on it.
    /// </summary>
    public static string FreshData(string p_prefix)
    {
        string dir = Directory.CreateTempSubdirectory(p_prefix).FullName;
        Reset(dir);
        return dir;
    }

    /// <summary>
    /// The engine and the game's statics afresh on the data folder; the game's requests go to the
    /// hosts given, by default to a closed local port, so no request leaves the machine.
    /// </summary>
    public static void Reset(string p_dir, string p_hosts = "cdn.contentful.com=127.0.0.1:9")
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", p_dir);
        Environment.SetEnvironmentVariable("WWW_HOSTS", p_hosts);
        EngineHost.Reset();
        typeof(RoundSetting).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }
}
