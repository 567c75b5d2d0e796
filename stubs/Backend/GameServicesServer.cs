// Stand-in for the game's services backend (plain stand-in of the game's HTTP server, not a
// library type): an HTTP server on 127.0.0.1 that the host starts. Every answer is HTTP 200 with
// the envelope {"error": bool, "data": string, "errorCode": int}: on success data is the result as
// a JSON string (camelCase), on error it is the message. Requests are POSTs of camelCase JSON with
// the header x-api-key, which must be the key the server was given (else errorCode 403):
//   /player {operation: "GET_VOICE_SERVER", userId}  -> {address}: VoiceServerAddress
//   /karma  {operation: "BAN_USER", sessionCount, userId, banUserId}
//           -> the user {userHash, userName, bannedUserList, bannedMeUserList}; banUserId is added
//              to the user's bannedUserList and userId to the banned user's bannedMeUserList
// Unknown path 404, unknown operation or bad body 400, not POST 405.
// Host / test API: new GameServicesServer(apiKey); Start(); BaseUrl ("http://127.0.0.1:port",
// no trailing slash); Stop() / Dispose(); VoiceServerAddress;
// GetUser(userId) -> (userName, banned, bannedBy) or null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public sealed class GameServicesServer : IDisposable
{
    private sealed class User
    {
        public string UserHash { get; set; }
        public string UserName { get; set; }
        public List<string> BannedUserList { get; set; } = new List<string>();
        public List<string> BannedMeUserList { get; set; } = new List<string>();
        internal int SessionCount;
    }

    private sealed class Failure : Exception
    {
        internal readonly int Code;

        internal Failure(int code, string message) : base(message)
        {
            Code = code;
        }
    }

    private static readonly JsonSerializerOptions Camel = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase };
    private readonly Dictionary<string, User> users = new Dictionary<string, User>();
    private readonly object gate = new object();
    private HttpListener listener;

    public GameServicesServer(string apiKey)
    {
        ApiKey = apiKey;
    }

    public string ApiKey { get; private set; }

    /// <summary>The voice (TeamSpeak) server that GET_VOICE_SERVER hands out: this machine.</summary>
    public string VoiceServerAddress { get; set; } = "127.0.0.1";

    public string BaseUrl { get; private set; }

    public void Start()
    {
        if (listener != null)
        {
            return;
        }
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        BaseUrl = "http://127.0.0.1:" + port;
        listener = new HttpListener();
        listener.Prefixes.Add(BaseUrl + "/");
        listener.Start();
        HttpListener current = listener;
        Task.Run(() => Serve(current));
    }

    public void Stop()
    {
        if (listener != null)
        {
            listener.Close();
            listener = null;
        }
    }

    public void Dispose()
    {
        Stop();
    }

    /// <summary>The user's name, the users they banned and the users who banned them; null for an unknown user.</summary>
    public Tuple<string, string[], string[]> GetUser(string userId)
    {
        lock (gate)
        {
            User user;
            if (!users.TryGetValue(userId, out user))
            {
                return null;
            }
            return Tuple.Create(user.UserName, user.BannedUserList.ToArray(), user.BannedMeUserList.ToArray());
        }
    }

    private async Task Serve(HttpListener current)
    {
        while (current.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await current.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            Answer(context);
        }
    }

    private void Answer(HttpListenerContext context)
    {
        object envelope;
        try
        {
            envelope = new { error = false, data = JsonSerializer.Serialize(Handle(context.Request), Camel), errorCode = 0 };
        }
        catch (Failure f)
        {
            envelope = new { error = true, data = f.Message, errorCode = f.Code };
        }
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(envelope));
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
        catch (Exception)
        {
            // the client went away
        }
    }

    private object Handle(HttpListenerRequest request)
    {
        if (request.HttpMethod != "POST")
        {
            throw new Failure(405, "Method not allowed: " + request.HttpMethod);
        }
        if (request.Headers["x-api-key"] != ApiKey)
        {
            throw new Failure(403, "Forbidden: invalid API key");
        }
        string path = request.Url.AbsolutePath.TrimEnd('/');
        if (path != "/player" && path != "/karma")
        {
            throw new Failure(404, "Unknown path " + request.Url.AbsolutePath);
        }
        JsonElement body;
        try
        {
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = JsonDocument.Parse(reader.ReadToEnd()).RootElement.Clone();
            }
        }
        catch (JsonException e)
        {
            throw new Failure(400, "Bad request body: " + e.Message);
        }
        if (body.ValueKind != JsonValueKind.Object)
        {
            throw new Failure(400, "Bad request body: an object is expected");
        }
        string operation = Text(body, "operation");
        string userId = Required(body, "userId");
        lock (gate)
        {
            if (path == "/player" && operation == "GET_VOICE_SERVER")
            {
                Find(userId);
                return new { address = VoiceServerAddress };
            }
            if (path == "/karma" && operation == "BAN_USER")
            {
                string banUserId = Required(body, "banUserId");
                if (banUserId == userId)
                {
                    throw new Failure(400, "A user can't ban themselves");
                }
                User user = Find(userId);
                User banned = Find(banUserId);
                JsonElement count;
                if (body.TryGetProperty("sessionCount", out count) && count.ValueKind == JsonValueKind.Number)
                {
                    user.SessionCount = count.GetInt32();
                }
                if (!user.BannedUserList.Contains(banUserId))
                {
                    user.BannedUserList.Add(banUserId);
                }
                if (!banned.BannedMeUserList.Contains(userId))
                {
                    banned.BannedMeUserList.Add(userId);
                }
                return user;
            }
        }
        throw new Failure(400, "Unknown operation " + (operation ?? "(none)") + " for " + path);
    }

    private static string Text(JsonElement body, string name)
    {
        JsonElement value;
        return body.TryGetProperty(name, out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
    }

    private static string Required(JsonElement body, string name)
    {
        string value = Text(body, name);
        if (string.IsNullOrEmpty(value))
        {
            throw new Failure(400, "Missing " + name);
        }
        return value;
    }

    private User Find(string userId)
    {
        User user;
        if (!users.TryGetValue(userId, out user))
        {
            user = new User { UserHash = userId, UserName = userId };
            users[userId] = user;
        }
        return user;
    }
}
