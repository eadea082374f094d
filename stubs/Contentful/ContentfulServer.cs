// Stands in for Contentful's sync API (cdn.contentful.com): a small HTTP server (.NET's HttpListener)
// on 127.0.0.1 that serves the entries of a data folder (entries/<entry id>.json, one object of
// field values each) as initial and delta syncs, and its asset bundles (bundles/<name>/, zipped on
// request).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

public class ContentfulServer
{
    /// <summary>
    /// The host of the next page and next sync URLs, as the real service gives them; WWW_HOSTS maps
    /// it back to this server.
    /// </summary>
    private const string SYNC_HOST = "https://cdn.contentful.com";

    private static readonly JsonSerializerOptions s_jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    private static readonly JsonDocumentOptions s_readOptions = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip };

    private string m_dataDir;
    private int m_pageSize;
    private HttpListener m_listener;
    private Thread m_thread;
    /// <summary>Entry id to the content hash last served and its revision, which counts the changes seen.</summary>
    private Dictionary<string, (string hash, int revision)> m_revisions = new Dictionary<string, (string hash, int revision)>();

    public int port { get; private set; }

    /// <summary>
    /// A port of 0 picks a free one, readable from port after Start. Pages hold 100 items by default,
    /// as the real service's do.
    /// </summary>
    public ContentfulServer(string p_dataDir, int p_port = 0, int p_pageSize = 100)
    {
        m_dataDir = Path.GetFullPath(p_dataDir);
        port = p_port;
        m_pageSize = Math.Max(1, p_pageSize);
    }

    public static void Main(string[] p_args)
    {
        int listenPort = 5055;
        int pageSize = 100;
        string dataDir = Path.Combine(AppContext.BaseDirectory, "ContentfulData");
        for (int i = 0; i + 1 < p_args.Length; i += 2)
        {
            switch (p_args[i])
            {
                case "--port": listenPort = int.Parse(p_args[i + 1]); break;
                case "--data": dataDir = p_args[i + 1]; break;
                case "--page-size": pageSize = int.Parse(p_args[i + 1]); break;
                default: Console.Error.WriteLine("usage: Contentful [--port N] [--data DIR] [--page-size N]"); return;
            }
        }
        var server = new ContentfulServer(dataDir, listenPort, pageSize);
        server.Start();
        Console.WriteLine("Contentful stand-in on http://127.0.0.1:" + server.port + "/ serving " + server.m_dataDir);
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        if (port == 0)
        {
            // HttpListener takes no port 0, so the system is asked for a free one first.
            port = FreePort();
        }
        m_listener = new HttpListener();
        m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        m_listener.Start();
        m_thread = new Thread(Serve) { IsBackground = true, Name = "Contentful stand-in" };
        m_thread.Start();
    }

    /// <summary>
    /// A loopback port that no one listens on now.
    /// </summary>
    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int free = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return free;
    }

    public void Stop()
    {
        m_listener.Close();
        m_thread.Join();
    }

    /// <summary>One request at a time.</summary>
    private void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = m_listener.GetContext();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                return;
            }
            try
            {
                Handle(context);
            }
            catch (Exception e) when (e is IOException || e is HttpListenerException)
            {
                context.Response.Abort();
            }
        }
    }

    private void Handle(HttpListenerContext p_context)
    {
        int status = 200;
        string type = "application/vnd.contentful.delivery.v1+json; charset=utf-8";
        byte[] body;
        try
        {
            Uri target = p_context.Request.Url;
            string[] path = target.AbsolutePath.Trim('/').Split('/');
            string bundleDir = path.Length == 2 && path[0] == "bundles" && !path[1].StartsWith(".") ? Path.Combine(m_dataDir, "bundles", path[1]) : null;
            if (path.Length == 3 && path[0] == "spaces" && path[2] == "sync")
            {
                body = JsonSerializer.SerializeToUtf8Bytes(Sync(path[1], HttpUtility.ParseQueryString(target.Query), out status), s_jsonOptions);
            }
            else if (bundleDir != null && Directory.Exists(bundleDir))
            {
                type = "application/octet-stream";
                using (var zip = new MemoryStream())
                {
                    ZipFile.CreateFromDirectory(bundleDir, zip);
                    body = zip.ToArray();
                }
            }
            else
            {
                status = 404;
                body = JsonSerializer.SerializeToUtf8Bytes(Error("NotFound", "The resource could not be found."), s_jsonOptions);
            }
        }
        catch (Exception e) when (!(e is IOException))
        {
            status = 500;
            type = "application/vnd.contentful.delivery.v1+json; charset=utf-8";
            body = JsonSerializer.SerializeToUtf8Bytes(Error("ServerError", e.Message), s_jsonOptions);
        }
        Console.WriteLine(p_context.Request.HttpMethod + " " + p_context.Request.RawUrl + " -> " + status + ", " + body.Length + " bytes");
        HttpListenerResponse response = p_context.Response;
        response.StatusCode = status;
        response.ContentType = type;
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
        response.Close();
    }

    /// <summary>
    /// Every sync request carries an access token (any value is taken). A sync token is the state the
    /// client holds: "id:hash,..." of the entries it was sent. A page token adds the page offset and
    /// the state this sync brings it to: "offset|from|to". Entries whose hash differs from the held
    /// state (or are new) come as Entry, held ids gone from the folder as DeletedEntry, ordered by
    /// id, m_pageSize to a page.
    /// </summary>
    private JsonObject Sync(string p_space, NameValueCollection p_query, out int p_status)
    {
        p_status = 200;
        if (string.IsNullOrEmpty(p_query["access_token"]))
        {
            p_status = 401;
            return Error("AccessTokenInvalid", "A sync request needs an access_token.");
        }
        int offset = 0;
        string from = string.Empty;
        Dictionary<string, string> held = new Dictionary<string, string>();
        Dictionary<string, string> current = ReadEntryHashes();
        Dictionary<string, string> to = current;
        if (p_query["initial"] != "true")
        {
            try
            {
                string[] token = Encoding.UTF8.GetString(Convert.FromBase64String(FromUrlBase64(p_query["sync_token"] ?? "!"))).Split('|');
                from = token.Length == 3 ? token[1] : token[0];
                if (token.Length == 3)
                {
                    offset = int.Parse(token[0]);
                    to = ParseState(token[2]);
                }
                held = ParseState(from);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                p_status = 400;
                return Error("BadRequest", "Neither initial=true nor a valid sync_token was given.");
            }
        }

        List<string> ids = to.Keys.Where(id => !held.ContainsKey(id) || held[id] != to[id]).OrderBy(id => id, StringComparer.Ordinal)
            .Concat(held.Keys.Where(id => !to.ContainsKey(id)).OrderBy(id => id, StringComparer.Ordinal)).ToList();

        var items = new JsonArray();
        foreach (string id in ids.Skip(offset).Take(m_pageSize))
        {
            // An entry edited or removed since the first page is served as it is now; the state
            // handed on keeps the hash of the first page, so the next sync brings it again.
            if (!to.ContainsKey(id))
            {
                items.Add(DeletedEntry(p_space, id));
            }
            else if (current.ContainsKey(id))
            {
                items.Add(Entry(p_space, id));
            }
        }

        var reply = new JsonObject { ["sys"] = new JsonObject { ["type"] = "Array" }, ["items"] = items };
        string url = SYNC_HOST + "/spaces/" + p_space + "/sync?sync_token=";
        if (offset + m_pageSize < ids.Count)
        {
            reply["nextPageUrl"] = url + ToUrlBase64((offset + m_pageSize) + "|" + from + "|" + FormatState(to));
        }
        else
        {
            reply["nextSyncUrl"] = url + ToUrlBase64(FormatState(to));
        }
        return reply;
    }

    private Dictionary<string, string> ReadEntryHashes()
    {
        var hashes = new Dictionary<string, string>();
        string dir = Path.Combine(m_dataDir, "entries");
        if (Directory.Exists(dir))
        {
            foreach (string file in Directory.GetFiles(dir, "*.json"))
            {
                hashes[Path.GetFileNameWithoutExtension(file)] = Hash(File.ReadAllBytes(file));
            }
        }
        return hashes;
    }

    private JsonObject Entry(string p_space, string p_id)
    {
        string file = Path.Combine(m_dataDir, "entries", p_id + ".json");
        byte[] bytes = File.ReadAllBytes(file);
        string hash = Hash(bytes);
        m_revisions.TryGetValue(p_id, out var known);
        if (known.hash != hash)
        {
            m_revisions[p_id] = known = (hash, known.revision + 1);
        }

        var fields = new JsonObject();
        foreach (var field in JsonNode.Parse(Encoding.UTF8.GetString(bytes), null, s_readOptions).AsObject())
        {
            fields[field.Key] = new JsonObject { ["en-US"] = field.Value?.DeepClone() };
        }
        DateTime updated = File.GetLastWriteTimeUtc(file);
        DateTime created = File.GetCreationTimeUtc(file);
        JsonObject sys = Sys(p_space, p_id, "Entry", created < updated ? created : updated, updated, known.revision);
        sys["contentType"] = Link("ContentType", "deck");
        return new JsonObject { ["sys"] = sys, ["fields"] = fields };
    }

    private JsonObject DeletedEntry(string p_space, string p_id)
    {
        DateTime now = DateTime.UtcNow;
        m_revisions.TryGetValue(p_id, out var known);
        JsonObject sys = Sys(p_space, p_id, "DeletedEntry", now, now, Math.Max(1, known.revision));
        sys["deletedAt"] = Time(now);
        return new JsonObject { ["sys"] = sys };
    }

    private static JsonObject Sys(string p_space, string p_id, string p_type, DateTime p_created, DateTime p_updated, int p_revision)
    {
        return new JsonObject
        {
            ["space"] = Link("Space", p_space),
            ["id"] = p_id,
            ["type"] = p_type,
            ["createdAt"] = Time(p_created),
            ["updatedAt"] = Time(p_updated),
            ["revision"] = p_revision,
        };
    }

    private static JsonObject Link(string p_linkType, string p_id)
    {
        return new JsonObject { ["sys"] = new JsonObject { ["type"] = "Link", ["linkType"] = p_linkType, ["id"] = p_id } };
    }

    private static JsonObject Error(string p_id, string p_message)
    {
        return new JsonObject { ["sys"] = new JsonObject { ["type"] = "Error", ["id"] = p_id }, ["message"] = p_message };
    }

    private static string Time(DateTime p_utc)
    {
        return p_utc.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
    }

    private static string Hash(byte[] p_bytes)
    {
        return Convert.ToHexString(SHA256.HashData(p_bytes), 0, 6);
    }

    private static Dictionary<string, string> ParseState(string p_state)
    {
        return p_state.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(pair => pair.Split(':')).ToDictionary(pair => pair[0], pair => pair[1]);
    }

    private static string FormatState(Dictionary<string, string> p_state)
    {
        return string.Join(",", p_state.OrderBy(pair => pair.Key, StringComparer.Ordinal).Select(pair => pair.Key + ":" + pair.Value));
    }

    private static string ToUrlBase64(string p_text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(p_text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    private static string FromUrlBase64(string p_text)
    {
        string text = p_text.Replace('-', '+').Replace('_', '/');
        return text.PadRight(text.Length + (4 - text.Length % 4) % 4, '=');
    }
}
