// Game back-end stand-in (plain, not the game's PHP server): balancer and game server over HTTP on 127.0.0.1, guests and battles kept in a JSON file, data from GameServerData.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

public sealed class GameServer : IDisposable
{
    class Guest { public int Id; public string Key; public int Gold; public string RegDate; public List<int> Items = new List<int>(); public Dictionary<string, int> Equipment = new Dictionary<string, int>(); }

    /// <summary>What the server keeps between starts.</summary>
    class State
    {
        public Dictionary<string, Guest> Guests = new Dictionary<string, Guest>();
        public Dictionary<int, bool> Battles = new Dictionary<int, bool>(); // battle id -> finished
        public int LastProfileId, LastBattleId;
    }

    static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };

    readonly HttpListener m_Listener = new HttpListener();
    readonly object m_Lock = new object();
    readonly int m_Port;
    readonly string m_Version;
    readonly int m_StartGold;
    readonly Dictionary<int, string> m_Slots = new Dictionary<int, string>();
    readonly Dictionary<int, int> m_Prices = new Dictionary<int, int>();
    readonly string m_StateFile;
    readonly State m_State;

    /// <summary>Serves on the port; the guests and battles are read from stateFile and written back after each change.</summary>
    public GameServer(int port, string stateFile)
    {
        m_Port = port;
        m_StateFile = stateFile;
        m_State = File.Exists(stateFile) ? JsonSerializer.Deserialize<State>(File.ReadAllText(stateFile), s_Options) : new State();
        string path = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
        string json;
        if (!string.IsNullOrEmpty(path)) json = File.ReadAllText(path);
        else using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("GameServerData.json"))) json = reader.ReadToEnd();
        using (JsonDocument doc = JsonDocument.Parse(json))
        {
            JsonElement root = doc.RootElement;
            m_Version = root.GetProperty("version").GetString();
            m_StartGold = root.GetProperty("gold").GetInt32();
            foreach (JsonElement item in root.GetProperty("items").EnumerateArray())
            {
                int id = item.GetProperty("id").GetInt32();
                m_Slots[id] = item.GetProperty("slot").GetString();
                m_Prices[id] = item.GetProperty("price").GetInt32();
            }
        }
        m_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        m_Listener.Start();
        new Thread(Listen) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        m_Listener.Close();
    }

    void Listen()
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = m_Listener.GetContext(); }
            catch (Exception) { return; } // stopped
            ThreadPool.QueueUserWorkItem(_ => Serve(context));
        }
    }

    void Serve(HttpListenerContext context)
    {
        try
        {
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            var form = HttpUtility.ParseQueryString(body);
            string name = Path.GetFileName(context.Request.Url.AbsolutePath);
            int status = 200;
            string answer;
            lock (m_Lock) answer = Answer(name, form, ref status);
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = status == 200 ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
        catch (Exception) { try { context.Response.Abort(); } catch (Exception) { } }
    }

    static string Now() { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); }

    static string Json(object value) { return JsonSerializer.Serialize(value); }

    /// <summary>Writes the changed state to its file and returns the answer.</summary>
    string Saved(string answer)
    {
        File.WriteAllText(m_StateFile, JsonSerializer.Serialize(m_State, s_Options));
        return answer;
    }

    string Answer(string name, System.Collections.Specialized.NameValueCollection form, ref int status)
    {
        switch (name)
        {
            case "GetServersInformation.php": return Json(new[] { new { url = "http://127.0.0.1:" + m_Port + "/" } });
            case "GetGameSettings.php": return Json(new { version = m_Version });
            case "GetRegisterServer.php": return Json(new { server_id = 0 });
            case "RegisterNewGuest.php":
                var created = new Guest { Id = ++m_State.LastProfileId, Key = Guid.NewGuid().ToString("N"), Gold = m_StartGold, RegDate = Now() };
                m_State.Guests[created.Key] = created;
                return Saved(Json(new { profile_key = created.Key, profile_id = created.Id, server_id = 0 }));
            case "LoginAsGuest.php": case "GetItems.php": case "GetEquipment.php": case "SetEquipment.php":
            case "BuyItem.php": case "StartBattle.php": case "FinishBattle.php":
                break;
            default: status = 404; return "not found";
        }
        status = 403;
        Guest guest = null;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(form["authorization_data"]))
                m_State.Guests.TryGetValue(doc.RootElement.GetProperty("profile_key").GetString() ?? "", out guest);
        }
        catch (Exception) { }
        if (guest == null) return "unknown profile";
        int id;
        switch (name)
        {
            case "LoginAsGuest.php":
                status = 200;
                return Json(new { profile_id = guest.Id.ToString(), profile_key = guest.Key, nick_name = "GUEST", gold = guest.Gold.ToString(), reg_date = guest.RegDate, last_date = Now() });
            case "GetItems.php":
                status = 200;
                return Json(guest.Items.ConvertAll(i => new { item_id = i }));
            case "GetEquipment.php":
                status = 200;
                return Json(guest.Equipment);
            case "SetEquipment.php":
                if (!int.TryParse(form["item_id"], out id) || !m_Slots.ContainsKey(id)) return "unknown item";
                guest.Equipment[m_Slots[id]] = id;
                status = 200;
                return Saved(Json(guest.Equipment));
            case "BuyItem.php":
                if (!int.TryParse(form["p_ind"], out id) || !m_Prices.ContainsKey(id)) return "unknown item";
                if (guest.Gold < m_Prices[id]) return "not enough gold";
                guest.Gold -= m_Prices[id];
                if (!guest.Items.Contains(id)) guest.Items.Add(id);
                status = 200;
                return Saved(Json(new { gold = guest.Gold.ToString() }));
            case "StartBattle.php":
                m_State.Battles[++m_State.LastBattleId] = false;
                status = 200;
                return Saved(Json(new { battle_id = m_State.LastBattleId }));
            default: // FinishBattle.php
                int score;
                if (!int.TryParse(form["battle_id"], out id) || !m_State.Battles.ContainsKey(id)) return "unknown battle";
                if (m_State.Battles[id]) return "battle already finished";
                if (!int.TryParse(form["score"], out score)) return "bad score";
                m_State.Battles[id] = true;
                guest.Gold += score;
                status = 200;
                return Saved(Json(new { gold = guest.Gold.ToString() }));
        }
    }
}
