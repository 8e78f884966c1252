// Networking stand-in (plain, not Photon PUN): the one client, rooms kept in memory, callbacks by name,
// and the hooks by which the Host plays the other clients.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }
    }
}

public enum CustomAuthenticationType { Custom }

public class AuthenticationValues
{
    readonly Dictionary<string, string> m_Parameters = new Dictionary<string, string>();
    public CustomAuthenticationType AuthType { get; set; }
    public void AddAuthParameter(string key, string value) { m_Parameters[key] = value; }
}

public class ServerSettings
{
    public string AppID = "photon-stand-in";
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal PhotonPlayer master;

    public string Name { get; internal set; }
    public int MaxPlayers { get; set; }
    public bool IsOpen { get; set; } = true;
    public bool IsVisible { get; set; } = true;
    public int PlayerCount { get { return players.Count; } }
    public Hashtable CustomProperties { get; internal set; } = new Hashtable();

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (var kv in propertiesToSet) CustomProperties[kv.Key] = kv.Value;
        PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
    }
}

/// <summary>
/// Each call here completes before it returns and sends its callbacks through SendMessage at once,
/// unlike PUN, which waits for the server and delivers them on a later frame; isMessageQueueRunning
/// is stored but holds nothing back.
/// </summary>
public static class PhotonNetwork
{
    static readonly List<Room> s_Rooms = new List<Room>();
    internal static readonly List<PhotonPlayer> s_Players = new List<PhotonPlayer>();
    static int s_LastViewId;

    static PhotonNetwork() { Reset(); }

    public static PhotonPlayer player { get; private set; }
    public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
    public static Room room { get; private set; }
    public static bool connected { get; private set; }
    public static bool isMasterClient { get { return room != null && room.master == player; } }
    public static bool isMessageQueueRunning { get; set; }
    public static bool autoJoinLobby { get; set; }
    public static AuthenticationValues AuthValues { get; set; }
    public static ServerSettings PhotonServerSettings { get; } = new ServerSettings();

    public static void ConnectUsingSettings(string gameVersion)
    {
        // gameVersion and AuthValues go unused, and OnConnectedToMaster comes whatever
        // autoJoinLobby holds, unlike PUN, which with autoJoinLobby set joins the default lobby
        // and calls OnJoinedLobby instead.
        connected = true;
        Send("OnConnectedToMaster");
    }

    public static void JoinRandomRoom(Hashtable expectedCustomRoomProperties)
    {
        var found = s_Rooms.FirstOrDefault(r => r.IsOpen && r.IsVisible && (r.MaxPlayers == 0 || r.PlayerCount < r.MaxPlayers)
            && expectedCustomRoomProperties.All(kv => r.CustomProperties.ContainsKey(kv.Key) && Equals(r.CustomProperties[kv.Key], kv.Value)));
        if (found == null) { Send("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" }); return; }
        Enter(found);
        Send("OnJoinedRoom");
    }

    public static void CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        var r = new Room
        {
            Name = roomName ?? Guid.NewGuid().ToString(),
            MaxPlayers = roomOptions.MaxPlayers,
            IsVisible = roomOptions.IsVisible,
            CustomProperties = roomOptions.CustomRoomProperties ?? new Hashtable(),
            master = player
        };
        s_Rooms.Add(r);
        Enter(r);
        Send("OnCreatedRoom");
        Send("OnJoinedRoom");
    }

    public static void LeaveRoom()
    {
        Leave();
        Send("OnLeftRoom");
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return InstantiateAs(player, prefabName, position, rotation);
    }

    static void Enter(Room r)
    {
        r.players.Add(player);
        room = r;
        PunTeams.Refresh();
    }

    static void Leave()
    {
        room.players.Remove(player);
        if (room.master == player) room.master = room.players.FirstOrDefault();
        if (room.PlayerCount == 0) s_Rooms.Remove(room);
        room = null;
        PunTeams.Refresh();
    }

    /// <summary>Sends a Photon callback by name to every active behaviour, as PUN does.</summary>
    internal static void Send(string methodName, object arg = null)
    {
        foreach (var go in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>().Select(b => b.gameObject).Distinct().ToList())
            go.SendMessage(methodName, arg);
    }

    internal static PhotonPlayer Find(int id) { return s_Players.FirstOrDefault(p => p.ID == id); }

    static void Views(GameObject go, List<PhotonView> views)
    {
        var v = go.GetComponent<PhotonView>();
        if (v != null) views.Add(v);
        foreach (Transform child in go.transform) Views(child.gameObject, views);
    }

    // Host hooks: the Host plays the other clients.

    /// <summary>Forgets all rooms and players: disconnected, with a fresh local player (ID 1).</summary>
    public static void Reset()
    {
        s_Rooms.Clear();
        s_Players.Clear();
        s_LastViewId = 0;
        player = new PhotonPlayer(1);
        room = null;
        connected = false;
        isMessageQueueRunning = true;
        autoJoinLobby = true;
        AuthValues = null;
        PunTeams.Refresh();
    }

    /// <summary>A remote player joins the current room.</summary>
    public static PhotonPlayer JoinRemote(string nickName)
    {
        var p = new PhotonPlayer(s_Players.Max(x => x.ID) + 1) { NickName = nickName };
        room.players.Add(p);
        PunTeams.Refresh();
        Send("OnPhotonPlayerConnected", p);
        return p;
    }

    /// <summary>As Instantiate, but the PhotonViews of the copy are owned by that player.</summary>
    public static GameObject InstantiateAs(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        var prefab = (GameObject)Resources.Load(prefabName);
        var views = new List<PhotonView>();
        Views(prefab, views);
        var saved = views.Select(v => (v.viewID, v.ownerId)).ToList();
        // View IDs come from one counter shared by all owners, starting at 1 after Reset, unlike
        // PUN, which gives each player its own range from its actor number times 1000.
        foreach (var v in views) { v.viewID = ++s_LastViewId; v.ownerId = owner.ID; }
        var copy = UnityEngine.Object.Instantiate(prefab, position, rotation);
        for (int i = 0; i < views.Count; i++) (views[i].viewID, views[i].ownerId) = saved[i];
        return copy;
    }

    /// <summary>The connection drops: the local player leaves the room (no OnLeftRoom), then OnDisconnectedFromPhoton.</summary>
    public static void DropConnection()
    {
        if (room != null) Leave();
        connected = false;
        Send("OnDisconnectedFromPhoton");
    }
}
