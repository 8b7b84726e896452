// Stand-in for the game's servers on 127.0.0.1: the HTTP login (/hogauth), the payment check (/payment, always refused),
// the tracking endpoint (/track: POST records events, GET lists them) and the game socket, with players kept in memory.
// Usage: Server [httpPort] [socketPort]
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using net.zenlevel.batman.core.network;
using net.zenlevel.batman.core.network.login;
using net.zenlevel.batman.hog.com.module;
using net.zenlevel.batman.hog.com.module.inventory;
using net.zenlevel.batman.hog.com.module.time;
using net.zenlevel.com.module;
using net.zenlevel.com.netdotnet;

int httpPort = args.Length > 0 ? int.Parse(args[0]) : 18080;
int socketPort = args.Length > 1 ? int.Parse(args[1]) : 18081;

var state = new object();
var accounts = new Dictionary<string, string>(); // "guest:<id>" or "fb:<token>" -> login id
var players = new Dictionary<string, Player>();  // login id -> player
var events = new List<string>();

var http = new HttpListener();
http.Prefixes.Add($"http://127.0.0.1:{httpPort}/");
http.Start();
var listener = new TcpListener(IPAddress.Loopback, socketPort);
listener.Start();
Console.WriteLine($"http 127.0.0.1:{httpPort} socket 127.0.0.1:{socketPort}");
_ = Task.Run(async () =>
{
    while (true)
    {
        var client = await listener.AcceptTcpClientAsync();
        _ = Task.Run(() => ServeSocket(client));
    }
});
while (true)
{
    var context = await http.GetContextAsync();
    _ = Task.Run(() => ServeHttp(context));
}

void ServeHttp(HttpListenerContext context)
{
    var request = context.Request;
    string input = new StreamReader(request.InputStream).ReadToEnd();
    int status = 200;
    string body = "{}";
    lock (state)
    {
        switch (request.Url.AbsolutePath)
        {
            case "/hogauth":
                body = Authenticate(request.QueryString);
                if (body == null) { status = 400; body = "{}"; }
                break;
            case "/payment":
                status = 403;
                body = "{\"valid\":false}";
                break;
            case "/track" when request.HttpMethod == "POST":
                using (var json = JsonDocument.Parse(input))
                    events.AddRange(json.RootElement.EnumerateArray().Select(e => e.GetRawText()));
                break;
            case "/track":
                body = "[" + string.Join(",", events) + "]";
                break;
            default:
                status = 404;
                break;
        }
    }
    byte[] bytes = Encoding.UTF8.GetBytes(body);
    context.Response.StatusCode = status;
    context.Response.ContentType = "application/json";
    context.Response.OutputStream.Write(bytes);
    context.Response.Close();
}

// A guest keeps one account per guest id. A Facebook login sent with a guest id binds the guest's account
// (original_login_id) to the Facebook token if that token has none yet.
string Authenticate(System.Collections.Specialized.NameValueCollection query)
{
    string guestKey = query["guest_id"] != null ? "guest:" + query["guest_id"] : null;
    string key = query["facebook_access_token"] != null ? "fb:" + query["facebook_access_token"] : guestKey;
    if (key == null || query["login_token"] == null)
        return null;
    string original = null;
    if (key != guestKey && guestKey != null && accounts.TryGetValue(guestKey, out original))
        accounts.TryAdd(key, original);
    if (!accounts.TryGetValue(key, out string loginId))
    {
        accounts[key] = loginId = Guid.NewGuid().ToString("N");
        players[loginId] = new Player { EntityId = players.Count + 1 };
    }
    players[loginId].Token = query["login_token"];
    // The code the payment check is sent, made from the account and this login's token.
    string code = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(loginId + ":" + query["login_token"])));
    return JsonSerializer.Serialize(new { login_id = loginId, original_login_id = original, code });
}

void ServeSocket(TcpClient client)
{
    using (client)
    {
        var stream = client.GetStream();
        Player player = null;
        try
        {
            stream.ReadExactly(new byte[1]); // the byte the client writes right after connecting
            var header = new byte[2];
            while (true)
            {
                stream.ReadExactly(header);
                var frame = new byte[(header[0] << 8) | header[1]];
                stream.ReadExactly(frame);
                var reader = new BigEndianBinaryReader(new MemoryStream(frame));
                IModule module = ModuleFactory.get().createInstance(reader.ReadInt16());
                module.read(reader);
                IModule answer;
                lock (state)
                {
                    if (module is LoginModule login)
                    {
                        player = players.TryGetValue(login.zenlevelId, out var p) && p.Token == login.apiToken ? p : null;
                        answer = new LoginResponseModule
                        {
                            state = player != null ? LoginResponseModule.LoginState.LOGIN_OK : LoginResponseModule.LoginState.LOGIN_FAILED,
                            entityId = player?.EntityId ?? 0
                        };
                    }
                    else if (module is PingPongModule)
                        answer = new PingPongModule { type = PingPongModule.PingPongType.PONG };
                    else if (player == null)
                        answer = new DisconnectModule { reason = "not logged in" };
                    else
                        answer = Answer(player, module);
                }
                if (answer != null)
                    Send(stream, answer);
                if (answer is DisconnectModule)
                    break;
            }
        }
        catch (Exception e) when (e is not EndOfStreamException)
        {
            Console.WriteLine("socket: " + e.Message);
        }
    }
}

IModule Answer(Player player, IModule module)
{
    switch (module)
    {
        case HogServerTimeModule:
            return new HogServerTimeModuleResponse { time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
        case HogInventoryTimestampModule:
            return new HogInventoryTimestampModuleResponse { timestamp = player.Timestamp };
        case HogInventoryTransactionModule t:
            var inventory = player.Inventories[t.inventoryType];
            inventory.TryGetValue(t.itemId, out long value);
            value = t.transactionType switch { 1 => value + t.value, 2 => value - t.value, 3 => t.value, _ => value };
            if (value <= 0) inventory.Remove(t.itemId); else inventory[t.itemId] = value;
            return new HogInventoryTransactionModuleResponse { transactionId = t.transactionId, timestamp = player.Touch() };
        case HogOverrideInventoryModule o:
            player.Inventories = new[] { o.items, o.timers, o.notifications }.Select(l => l.ToDictionary(i => i.itemId, i => i.value)).ToArray();
            return new HogOverrideInventoryModuleResponse { timestamp = player.Touch() };
        case HogGetInventoryModule:
            List<InventoryItem> Items(int type) => player.Inventories[type].Select(i => new InventoryItem(i.Key, i.Value)).ToList();
            return new HogInventoryModuleResponse { items = Items(0), timers = Items(1), notifications = Items(2), timestamp = player.Timestamp };
        default:
            return null;
    }
}

static void Send(Stream stream, IModule module)
{
    var buffer = new MemoryStream();
    var writer = new BigEndianBinaryWriter(buffer);
    writer.Write((short)0);
    module.write(writer);
    buffer.Position = 0;
    writer.Write((short)(buffer.Length - 2));
    stream.Write(buffer.ToArray());
}

class Player
{
    public long EntityId;
    public string Token;
    public long Timestamp;
    public Dictionary<int, long>[] Inventories = { new(), new(), new() };

    /// <summary>A change gives the inventory a new timestamp, later than the last one.</summary>
    public long Touch() => Timestamp = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), Timestamp + 1);
}
