// Issue 4: matchmaking (NetworkManager), voice chat (SoundManager over TeamSpeakBackend) and the
// game-services requests (HttpDataProvider), through the booted world's managers.
// The partner acts through PhotonServer and TeamSpeakServer; the backend is GameWorld.Backend.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ExitGames.Client.Photon;
using GameState.LockedInStates;
using Lifeline.GameRequests;
using Lifeline.GameRequests.Models;
using UnityEngine;
using Xunit;

[Collection("World")]
public class NetworkTests : IDisposable
{
    private static NetworkManager Net { get { return Singleton<NetworkManager>.Instance; } }
    private static SoundManager Sound { get { return Singleton<SoundManager>.Instance; } }
    private static BackendManager Backend { get { return Singleton<BackendManager>.Instance; } }

    private readonly LogWatch log = new LogWatch();
    private readonly string savedUser = PlayerPrefs.GetString("MyUser", string.Empty);
    private readonly string savedName = Preferences.PlayerName;
    private readonly int savedLevel = Preferences.LastPlayedLevel;
    private readonly string savedUrl;

    public NetworkTests()
    {
        savedUrl = Backend.GameServicesBaseUrl;
        PhotonServer.Reset();
        TeamSpeakServer.Reset();
        EngineHost.Frames(2);
    }

    /// <summary>Leaves any room (the game's way), drops both servers, restores what the test changed.</summary>
    public void Dispose()
    {
        try
        {
            if (PhotonNetwork.inRoom)
            {
                Net.LeaveGame();
                Until(() => !PhotonNetwork.inRoom);
                EngineHost.Frames(2); // the voice disconnect that leaving made arrives
            }
            PhotonServer.Reset();
            TeamSpeakServer.Reset();
            EngineHost.Frames(2);
        }
        finally
        {
            Backend.GameServicesBaseUrl = savedUrl;
            PlayerPrefs.SetString("MyUser", savedUser);
            Preferences.PlayerName = savedName;
            Preferences.LastPlayedLevel = savedLevel;
            log.Dispose();
        }
        Assert.Equal(0, log.Count("[Exception]"));
    }

    // ------------------------------------------------------------------ matchmaking

    [Fact]
    public void HostMatch_PartnerJoins_BothPlayersPropertiesAndVoiceAddressInRoom()
    {
        Preferences.PlayerName = "Hostess";
        Preferences.LastPlayedLevel = 3;
        Connect();
        int joined = 0;
        Action onJoined = () => joined++;
        Net.OnGameJoined += onJoined;
        try
        {
            Net.HostMatch();
            Until(() => Net.IsInRoom);
            Assert.Equal("Hostess", PhotonNetwork.room.name);
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.Equal(1, joined);
            Assert.Equal("No Opponent", Net.GetOpponentName());
            Assert.Equal(3, Net.GetMasterLastLevel());
            Assert.Equal(-1, Net.GetPartnerLastLevel());
            Hashtable seen = PhotonServer.RoomProperties("Hostess");
            Assert.Equal("Hostess", seen["MN"]);
            Assert.Equal(Preferences.PlayerID, seen["MI"]);

            PhotonPlayer guest = PhotonServer.RemoteJoin("Guest");
            PhotonServer.RemoteSetRoomProperties(guest, new Hashtable { { "PN", "Guest" }, { "PI", "guest-id" }, { "PLL", 5 } });
            Until(() => joined == 2 && Net.GetPartnerLastLevel() == 5);
            Assert.Equal("Guest", Net.GetOpponentName());

            // Published on the next Update, for the partner; removed from the room again.
            Net.SetVoiceServerAddress("voice.test");
            Assert.Null(PhotonServer.RoomProperties("Hostess")["VSA"]);
            Until(() => "voice.test".Equals(PhotonServer.RoomProperties("Hostess")["VSA"]));
            Assert.Equal("voice.test", Net.GetVoiceServerAddress());
            Net.RemoveVoiceServerAddress();
            Assert.Null(Net.GetVoiceServerAddress());
            Assert.Null(PhotonServer.RoomProperties("Hostess")["VSA"]);
        }
        finally
        {
            Net.OnGameJoined -= onJoined;
        }
    }

    [Fact]
    public void JoinGame_ByName_ReadsMasterAndWritesPartnerData()
    {
        Connect();
        PhotonServer.AddRemoteRoom("Masters room", 2, new Hashtable { { "MN", "Master" }, { "MI", "master-id" }, { "MLL", 4 } }, "Master");
        Preferences.MyUser = new LockedInUser { UserHash = "me-id", UserName = "Me" };
        Preferences.LastPlayedLevel = 2;

        Net.JoinGame("Masters room");
        Until(() => Net.IsInRoom);
        Assert.False(PhotonNetwork.isMasterClient);
        Assert.Equal("Master", Net.GetOpponentName());
        Assert.Equal(4, Net.GetMasterLastLevel());

        Net.SetOtherPlayerData();
        Hashtable seen = PhotonServer.RoomProperties("Masters room");
        Assert.Equal("Me", seen["PN"]);
        Assert.Equal("me-id", seen["PI"]);
        Assert.Equal(2, seen["PLL"]);
    }

    /// <summary>
    /// Waiting rooms are named by their host's id: the ones on this player's ban list, or whose host
    /// banned this player, are skipped, as are full rooms; with none left (or an empty lobby) the
    /// player hosts a room named by its own id, whose master level reads back as an int.
    /// </summary>
    [Theory]
    [InlineData("free")]
    [InlineData("banned")]
    [InlineData("empty")]
    public void FindRandomMatch_SkipsBannedAndFullRooms_ElseHostsOwnRoom(string lobby)
    {
        Preferences.LastPlayedLevel = 6;
        Preferences.MyUser = new LockedInUser
        {
            UserHash = Preferences.PlayerID,
            UserName = "Me",
            BannedUserList = new List<string> { "i-banned" },
            BannedMeUserList = new List<string> { "banned-me" }
        };
        Connect();
        if (lobby != "empty")
        {
            PhotonServer.AddRemoteRoom("i-banned", 2, null, "A");
            PhotonServer.AddRemoteRoom("banned-me", 2, null, "B");
            PhotonServer.AddRemoteRoom("full", 2, null, "C");
            PhotonServer.RemoteJoin("D", "full");
        }
        if (lobby == "free")
        {
            PhotonServer.AddRemoteRoom("free", 2, new Hashtable { { "MLL", 1 } }, "E");
        }

        Net.FindRandomMatch();
        Until(() => Net.IsInRoom);
        Assert.Equal(lobby == "free" ? "free" : Preferences.PlayerID, PhotonNetwork.room.name);
        Assert.Equal(lobby == "free" ? 1 : 6, Net.GetMasterLastLevel());
    }

    /// <summary>
    /// A cancel before the join lands leaves the room as soon as it is joined, without announcing
    /// the join; a cancel in the room leaves it. Either way the player is back in the lobby.
    /// </summary>
    [Fact]
    public void CancelMatch_BeforeTheRoomIsJoined_LeavesItOnceJoined()
    {
        Connect();
        int joined = 0;
        Action onJoined = () => joined++;
        Net.OnGameJoined += onJoined;
        try
        {
            Net.HostMatch();
            Net.CancelMatch();
            EngineHost.Frames(6);
            Assert.False(Net.IsInRoom);
            Assert.Empty(PhotonServer.RoomNames);
            Assert.True(PhotonNetwork.insideLobby);
            Assert.Equal(0, joined);
        }
        finally
        {
            Net.OnGameJoined -= onJoined;
        }
    }

    // ------------------------------------------------------------------ voice chat

    [Fact]
    public void Voice_MasterGetsServerFromBackend_JoinsRoomChannel_PublishesAddress()
    {
        string address = VoiceAddress();
        string saved = GameWorld.Backend.VoiceServerAddress;
        GameWorld.Backend.VoiceServerAddress = address;
        try
        {
            string room = HostRoom("Voice host");
            Sound.Initialize();
            Assert.True(Sound.Connect("Voice host", room, true));
            Until(() => TeamSpeakServer.ClientsIn(room).Length == 1 && address.Equals(PhotonServer.RoomProperties(room)["VSA"]));
            Assert.False(Sound.amIMuted()); // the mic is on in the match channel

            Sound.Disconnect();
            Until(() => TeamSpeakServer.ClientsIn(room).Length == 0 && !TeamSpeakClientLifeline.GetInstance().IsConnected);
        }
        finally
        {
            GameWorld.Backend.VoiceServerAddress = saved;
            TeamSpeakServer.Addresses.Remove(address);
        }
    }

    [Fact]
    public void Voice_OtherPlayerWaitsForRoomAddress_ThenTalksWithMaster()
    {
        string address = VoiceAddress();
        try
        {
            PhotonPlayer master = PhotonServer.AddRemoteRoom("Voice match", 2, null, "Master");
            Connect();
            Net.JoinGame("Voice match");
            Until(() => Net.IsInRoom);
            Sound.Initialize();
            Assert.True(Sound.Connect("Me", "Voice match", false));
            EngineHost.RunSeconds(1.5f);
            Assert.Empty(TeamSpeakServer.ClientsIn("Voice match"));

            ushort partner = TeamSpeakServer.RemoteClientJoins("Master", "Voice match");
            PhotonServer.RemoteSetRoomProperties(master, new Hashtable { { "VSA", address } });
            Until(() => TeamSpeakServer.ClientsIn("Voice match").Length == 2 && !Sound.amIMuted());
            Assert.Equal(address, Net.GetComponent<TeamSpeakBackend>().serverAddress);
            ushort me = TeamSpeakServer.ClientsIn("Voice match").Single(id => id != partner);

            TeamSpeakServer.RemoteClientTalks(partner, true);
            Until(() => Sound.IsPlayingOpponentVoice());
            Sound.OtherPlayerVolume = 0.25f;
            Assert.Equal(-4f, TeamSpeakServer.VolumeModifier(partner));
            Sound.EnableOpponentVoice(false);
            Assert.True(Sound.isOpponentMuted());
            Assert.True(TeamSpeakServer.IsMutedLocally(partner));
            Sound.EnableOpponentVoice(true);
            Assert.False(TeamSpeakServer.IsMutedLocally(partner));

            Sound.ToggleMicrophone(false);
            Assert.Equal("1", TeamSpeakServer.ClientVariable(me, ClientProperties.CLIENT_INPUT_DEACTIVATED));
            TeamSpeakServer.LocalClientTalks(true);
            EngineHost.Frames(2);
            Assert.False(Sound.isTransmitingVoice());
            Sound.ToggleMicrophone(true);
            Until(() => Sound.isTransmitingVoice());
            TeamSpeakServer.LocalClientTalks(false);

            Sound.Disconnect();
            Until(() => TeamSpeakServer.ClientsIn("Voice match").SequenceEqual(new[] { partner }));
        }
        finally
        {
            TeamSpeakServer.LocalClientTalks(false);
            TeamSpeakServer.Addresses.Remove(address);
        }
    }

    /// <summary>
    /// A destroyed voice backend stops the client and handles no more callbacks (it would switch
    /// the mic off); the client starts again and connects at once.
    /// </summary>
    [Fact]
    public void Voice_DestroyedBackend_StopsTheClient_WhichConnectsAgain()
    {
        string room = HostRoom("Voice again");
        TeamSpeakBackend voice = Net.GetComponent<TeamSpeakBackend>();
        Sound.Initialize();
        Assert.True(voice.ConnectTo("Voice again", room, "localhost"));
        UnityEngine.Object.DestroyImmediate(new GameObject("Old voice", typeof(TeamSpeakBackend)));
        Sound.Initialize();
        Assert.True(voice.ConnectTo("Voice again", room, "localhost"));
        Until(() => TeamSpeakServer.ClientsIn(room).Length == 1);
        Assert.Equal("0", TeamSpeakServer.ClientVariable(TeamSpeakServer.ClientsIn(room)[0], ClientProperties.CLIENT_INPUT_DEACTIVATED));
    }

    /// <summary>
    /// While the backend answers errors the master asks again, each time after twice the last
    /// delay; the first answer with a server connects. Answers take no game time here (frames of
    /// 0 s while a request is out), the delays run on 0.05 s frames.
    /// </summary>
    [Fact]
    public void Voice_BackendErrors_RetryWithDoublingDelay()
    {
        const string Asked = "Request an available Voice Server from the Backend";
        const string Failed = "error requesting an available server";
        string room = HostRoom("Retry host");
        Sound.Initialize();
        Backend.GameServicesBaseUrl = savedUrl + "/down";
        Assert.True(Sound.Connect("Retry host", room, true));
        List<float> asked = new List<float>();
        DateTime deadline = DateTime.UtcNow.AddSeconds(30);
        while (asked.Count < 3)
        {
            Assert.True(DateTime.UtcNow < deadline, "no third request");
            int requests = log.Count(Asked);
            if (requests > asked.Count)
            {
                asked.Add(Time.realtimeSinceStartup);
                if (asked.Count == 2)
                {
                    Backend.GameServicesBaseUrl = savedUrl;
                }
            }
            bool waitingForAnswer = requests > log.Count(Failed);
            EngineHost.Frame(waitingForAnswer ? 0f : 0.05f);
            Thread.Sleep(waitingForAnswer ? 5 : 0);
        }
        float first = asked[1] - asked[0], second = asked[2] - asked[1];
        Assert.True(first >= 0.95f, "first delay " + first);
        Assert.InRange(second, 2 * first - 0.1f, 2 * first + 0.1f);
        Until(() => TeamSpeakServer.ClientsIn(room).Length == 1);
        Assert.Equal(2, log.Count(Failed));
        Sound.Disconnect();
    }

    /// <summary>The wrapper records a refused SDK call (here: the mic switched with no voice connection).</summary>
    [Fact]
    public void TeamSpeak_RefusedCall_IsRecorded()
    {
        Sound.Initialize();
        TeamSpeakClientLifeline.ResetErrors();
        Sound.ToggleMicrophone(true);
        Assert.Equal(Error.ERROR_not_connected, TeamSpeakClientLifeline.GetLastError().errorCode);
        TeamSpeakClientLifeline.ResetErrors();
    }

    // ------------------------------------------------------------------ backend requests

    [Fact]
    public void Request_PostsCamelCaseWithKey_CompletesOnceWithTheData()
    {
        string saved = GameWorld.Backend.VoiceServerAddress;
        GameWorld.Backend.VoiceServerAddress = "voice.example";
        try
        {
            GetVoiceServer request = new GetVoiceServer();
            List<ServerInfo> results = new List<ServerInfo>();
            List<string> errors = new List<string>();
            request.OnComplete += results.Add;
            request.OnError += errors.Add;
            request.Send(new PlayerRequest { Operation = PlayerOperation.GET_VOICE_SERVER, UserId = "someone" });
            Until(() => results.Count + errors.Count > 0);
            EngineHost.Frames(3);
            Assert.Empty(errors);
            Assert.Equal("voice.example", Assert.Single(results).Address);
        }
        finally
        {
            GameWorld.Backend.VoiceServerAddress = saved;
        }
    }

    /// <summary>
    /// An error envelope (its data is the message), a body that is no envelope, the JSON null and
    /// an HTTP failure all end in one OnError and no OnComplete.
    /// </summary>
    [Theory]
    [InlineData(0, null, "A user can't ban themselves")]
    [InlineData(200, "<html>oops</html>", null)]
    [InlineData(200, "null", "Empty Response")]
    [InlineData(500, "", "500 Internal Server Error")]
    public void Request_Failure_RaisesOnErrorOnce(int status, string body, string message)
    {
        if (status != 0)
        {
            Backend.GameServicesBaseUrl = ServeOnce(status, body);
        }
        UpdateKarmaPoints request = new UpdateKarmaPoints();
        int completed = 0;
        List<string> errors = new List<string>();
        request.OnComplete += user => completed++;
        request.OnError += errors.Add;
        request.Send(new KarmaRequest { Operation = KarmaOperation.BAN_USER, UserId = "self", BanUserId = "self" });
        Until(() => errors.Count > 0);
        EngineHost.Frames(3);
        Assert.Equal(0, completed);
        string error = Assert.Single(errors);
        if (message != null)
        {
            Assert.Equal(message, error);
        }
    }

    // ------------------------------------------------------------------ helpers

    /// <summary>Frames (with a short sleep, for answers from other threads) until done; 15 s at most.</summary>
    private static void Until(Func<bool> done)
    {
        DateTime deadline = DateTime.UtcNow.AddSeconds(15);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < deadline, "timed out");
            EngineHost.Frame();
            Thread.Sleep(2);
        }
    }

    /// <summary>Connects to Photon the game's way and waits for the lobby's room list.</summary>
    private static void Connect()
    {
        int ready = 0;
        Action onReady = () => ready++;
        Net.OnConnectionReady += onReady;
        try
        {
            Net.ConnectToServer();
            Until(() => ready > 0);
        }
        finally
        {
            Net.OnConnectionReady -= onReady;
        }
    }

    private static string HostRoom(string playerName)
    {
        Preferences.PlayerName = playerName;
        Connect();
        Net.HostMatch();
        Until(() => Net.IsInRoom);
        return PhotonNetwork.room.name;
    }

    /// <summary>A voice server address of this run only (the default "localhost" would also answer).</summary>
    private static string VoiceAddress()
    {
        string address = "voice-" + Guid.NewGuid().ToString("N") + ".test";
        TeamSpeakServer.Addresses.Add(address);
        return address;
    }

    /// <summary>A base URL on 127.0.0.1 that answers one request with this status and body.</summary>
    private static string ServeOnce(int status, string body)
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url + "/");
        listener.Start();
        Task.Run(async () =>
        {
            HttpListenerContext context = await listener.GetContextAsync();
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            listener.Close();
        });
        return url;
    }

    /// <summary>Copies the console (the engine's log) and counts lines holding a text.</summary>
    private sealed class LogWatch : TextWriter
    {
        private readonly TextWriter inner = Console.Out;
        private readonly List<string> lines = new List<string>();

        public LogWatch()
        {
            Console.SetOut(this);
        }

        public override Encoding Encoding { get { return Encoding.UTF8; } }

        public override void WriteLine(string value)
        {
            lock (lines)
            {
                lines.Add(value ?? string.Empty);
            }
            inner.WriteLine(value);
        }

        public int Count(string part)
        {
            lock (lines)
            {
                return lines.Count(l => l.Contains(part));
            }
        }

        protected override void Dispose(bool disposing)
        {
            Console.SetOut(inner);
        }
    }
}
