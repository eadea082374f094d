// Stands in for Unity's engine: AssetBundle (here a zip archive of named asset files),
// AssetBundleRequest and the bundle cache (Caching).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Assets are named by their path in the archive; a name matches with or without its folder and
    /// extension, in any case.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>();
        readonly Dictionary<string, Object> m_loaded = new Dictionary<string, Object>();

        /// <summary>The bundle in a zip archive's bytes, or null when they are not one.</summary>
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null)
            {
                return null;
            }
            try
            {
                AssetBundle bundle = new AssetBundle();
                using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        if (entry.FullName.EndsWith("/"))
                        {
                            continue;
                        }
                        MemoryStream data = new MemoryStream();
                        using (Stream s = entry.Open())
                        {
                            s.CopyTo(data);
                        }
                        bundle.m_files[entry.FullName.Replace('\\', '/')] = data.ToArray();
                    }
                }
                return bundle;
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        /// <summary>The assets' paths in lower case, as Unity gives them.</summary>
        public string[] GetAllAssetNames()
        {
            List<string> names = new List<string>();
            foreach (string path in m_files.Keys)
            {
                names.Add(path.ToLowerInvariant());
            }
            return names.ToArray();
        }

        public bool Contains(string name) { return Find(name).Count > 0; }

        /// <summary>The first asset of that name that is of the type.</summary>
        public Object LoadAsset(string name, Type type)
        {
            foreach (string path in Find(name))
            {
                string key = type.FullName + "|" + path;
                Object asset;
                if (!m_loaded.TryGetValue(key, out asset))
                {
                    asset = AssetFiles.FromBytes(Path.GetFileNameWithoutExtension(path), Path.GetExtension(path), m_files[path], type);
                    m_loaded[key] = asset;
                }
                if (asset != null)
                {
                    return asset;
                }
            }
            return null;
        }

        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }

        /// <summary>Done at once: the archive is already in memory.</summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return new AssetBundleRequest { asset = LoadAsset(name, type), isDone = true };
        }

        /// <summary>The bundle becomes null; with true, the assets loaded from it too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in m_loaded.Values)
                {
                    if (asset != null)
                    {
                        asset.m_destroyed = true;
                    }
                }
            }
            m_loaded.Clear();
            m_files.Clear();
            m_destroyed = true;
        }

        List<string> Find(string name)
        {
            List<string> found = new List<string>();
            if (string.IsNullOrEmpty(name))
            {
                return found;
            }
            name = name.Replace('\\', '/');
            foreach (string path in m_files.Keys)
            {
                string file = Path.GetFileName(path);
                if (string.Equals(path, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.ChangeExtension(path, null), name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(file, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
                {
                    found.Add(path);
                }
            }
            return found;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>Bundles downloaded by WWW.LoadFromCacheOrDownload, kept under persistentDataPath by URL and version.</summary>
    public static class Caching
    {
        public static bool ready { get { return true; } }

        public static bool IsVersionCached(string url, int version) { return File.Exists(PathFor(url, version)); }

        /// <summary>The cache file of a URL's version: the URL's hash, then the version.</summary>
        internal static string PathFor(string url, int version)
        {
            string hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url ?? "")));
            return Path.Combine(Application.persistentDataPath, "AssetBundleCache", hash + "_" + version + ".bundle");
        }
    }
}
