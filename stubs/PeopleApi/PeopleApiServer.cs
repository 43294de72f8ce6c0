// Stand-in for the randomuser.me people API: HttpListener server answering GET /api with random people.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace PeopleApi;

public sealed class PeopleApiServer : IDisposable
{
    static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    readonly HttpListener _listener = new();
    readonly List<string> _requests = new();

    public PeopleApiServer(string prefix)
    {
        Prefix = prefix.EndsWith('/') ? prefix : prefix + "/";
        _listener.Prefixes.Add(Prefix);
    }

    public string Prefix { get; }
    public string ApiUrl => Prefix + "api";

    /// <summary>Snapshot (copy) of the path+query of every request received so far, oldest first.</summary>
    public List<string> Requests { get { lock (_requests) return new List<string>(_requests); } }

    public void ClearRequests() { lock (_requests) _requests.Clear(); }

    public void Start()
    {
        _listener.Start();
        Task.Run(Loop);
    }

    public void Stop()
    {
        if (!_listener.IsListening) return;
        try { _listener.Stop(); _listener.Close(); } catch (ObjectDisposedException) { }
    }

    public void Dispose() => Stop();

    /// <summary>Starts a server on a free 127.0.0.1 port and returns it.</summary>
    public static PeopleApiServer StartOnFreePort()
    {
        for (var attempt = 1; ; attempt++)
        {
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            var port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            var server = new PeopleApiServer($"http://127.0.0.1:{port}/");
            try { server.Start(); return server; }
            catch (HttpListenerException) when (attempt < 5) { server.Dispose(); }
        }
    }

    async Task Loop()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await _listener.GetContextAsync(); }
            catch when (!_listener.IsListening) { break; }
            catch { continue; }
            _ = Task.Run(() => Handle(ctx));
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        try
        {
            lock (_requests) _requests.Add(ctx.Request.RawUrl);
            var path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
            // Only the bare /api path is served; a versioned path such as /api/1.4/, which
            // randomuser.me accepts, gets a 404 here.
            if (path != "/api" || ctx.Request.HttpMethod != "GET") { Send(ctx, 404, Error("Not found")); return; }
            var q = ctx.Request.QueryString;
            var nats = Split(q["nat"]);
            var known = nats.Length == 0 ? Nations.All.Keys.ToArray() : nats.Where(Nations.All.ContainsKey).Distinct().ToArray();
            if (known.Length == 0) { Send(ctx, 400, Error("Unknown nationality: " + q["nat"])); return; }
            var genders = Split(q["gender"]).Where(g => g is "male" or "female").Distinct().ToArray();
            if (genders.Length == 0) genders = ["male", "female"];
            var count = Math.Clamp(int.TryParse(q["results"], out var n) ? n : 1, 1, 5000);
            var results = new JsonArray();
            for (var i = 0; i < count; i++) results.Add(People.Make(Pick(genders), Pick(known)));
            // The seed is only echoed back in info: people are drawn from Random.Shared on every
            // call, unlike randomuser.me, where the same seed gives the same people. The page is
            // always reported as 1.
            var seed = string.IsNullOrEmpty(q["seed"]) ? Convert.ToHexString(Guid.NewGuid().ToByteArray(), 0, 8).ToLowerInvariant() : q["seed"];
            var info = new JsonObject { ["seed"] = seed, ["results"] = count, ["page"] = 1, ["version"] = "1.4" };
            Send(ctx, 200, new JsonObject { ["results"] = results, ["info"] = info });
        }
        catch (Exception e)
        {
            try { Send(ctx, 500, Error(e.Message)); } catch { ctx.Response.Abort(); }
        }
    }

    static string[] Split(string s) =>
        (s ?? "").ToLowerInvariant().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    static T Pick<T>(T[] items) => items[Random.Shared.Next(items.Length)];

    static JsonObject Error(string message) => new() { ["error"] = message };

    static void Send(HttpListenerContext ctx, int status, JsonNode body)
    {
        var bytes = Encoding.UTF8.GetBytes(body.ToJsonString(Json));
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json; charset=utf-8";
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes);
        ctx.Response.Close();
    }
}
