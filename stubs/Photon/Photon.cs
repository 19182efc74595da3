// Stand-in for Photon PUN 1.x (a game's server): a plain loopback with one local client (player
// ID 1), master client of every room it makes. Callbacks go by name to the active behaviours on a
// later frame; PhotonView.RPC calls reach the [PunRPC] methods of the view's object on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// PUN's namespace: two game files import it beside UnityEngine, so it holds no public type (a
// Photon.MonoBehaviour would make MonoBehaviour ambiguous there). A namespace of a referenced
// assembly exists only if some type is in it, hence this internal, never used one.
namespace Photon { internal static class NamespaceAnchor { } }

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's hashtable: the indexer answers null for a missing key.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }
    }
}

public enum PhotonTargets { Others, AllViaServer }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class TypedLobby { }

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true;
    public bool IsOpen = true;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public class FriendInfo
{
    public string Name { get; internal set; }
    public bool IsOnline { get; internal set; }
    public string Room { get; internal set; }
}

public class PhotonPlayer
{
    public int ID { get; }
    public string name { get; set; }
    public bool isLocal { get; }
    public bool isMasterClient => isLocal && PhotonNetwork.isMasterClient;
    public Hashtable customProperties { get; } = new Hashtable();

    internal PhotonPlayer(int id, bool isLocal) { ID = id; this.isLocal = isLocal; }

    /// <summary>Merges the given properties (values kept as given; a null value removes the key).</summary>
    public void SetCustomProperties(Hashtable properties) => PhotonNetwork.Merge(customProperties, properties);
}

public class Room
{
    public string name { get; }
    public int playerCount => PhotonNetwork.room == this ? 1 : 0;
    public bool open { get; set; }
    public bool visible { get; set; }
    public Hashtable customProperties { get; } = new Hashtable();

    internal Room(string name, RoomOptions options)
    {
        this.name = name;
        open = options?.IsOpen ?? true;
        visible = options?.IsVisible ?? true;
        PhotonNetwork.Merge(customProperties, options?.CustomRoomProperties);
    }

    /// <summary>Merges the properties; OnPhotonCustomRoomPropertiesChanged(changed) on a later frame.</summary>
    public void SetCustomProperties(Hashtable properties)
    {
        PhotonNetwork.Merge(customProperties, properties);
        var changed = new Hashtable();
        PhotonNetwork.Merge(changed, properties);
        PhotonNetwork.Callback("OnPhotonCustomRoomPropertiesChanged", changed);
    }
}

public static class PhotonNetwork
{
    static bool offline, connecting;
    static int roomCounter;

    static PhotonNetwork()
    {
        Engine.FrameStarted += DropWhenUnreachable;
        Engine.FrameStarted += Pump;
    }
    static readonly Dictionary<string, Room> heldRooms = new();

    public static bool connected { get; private set; }
    public static PhotonPlayer player { get; } = new PhotonPlayer(1, true);
    /// <summary>Loopback: the local player is the only one.</summary>
    public static PhotonPlayer[] playerList => new[] { player };
    /// <summary>The local client is the only client, so it is always the master.</summary>
    public static bool isMasterClient => true;
    public static Room room { get; private set; }
    public static bool inRoom => room != null;
    public static List<FriendInfo> Friends { get; private set; }
    public static string playerName { get => player.name; set => player.name = value; }

    /// <summary>While false, RPCs are held (in order) and delivered once it is true again.</summary>
    public static bool isMessageQueueRunning { get; set; } = true;

    /// <summary>Setting true connects at once (OnConnectedToMaster on a later frame).</summary>
    public static bool offlineMode
    {
        get => offline;
        set
        {
            if (value == offline) return;
            offline = value;
            room = null;
            heldRooms.Clear();
            connected = value;
            if (value) Callback("OnConnectedToMaster");
        }
    }

    /// <summary>Connects on a later frame (OnConnectedToMaster) when the internet is reachable.</summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connected || connecting) return false;
        connecting = true;
        Engine.Post(() =>
        {
            connecting = false;
            if (connected || !Engine.Reachable) return;
            connected = true;
            Engine.Broadcast("OnConnectedToMaster");
        });
        return true;
    }

    // The server is out of reach without internet (offline mode needs none).
    static void DropWhenUnreachable()
    {
        if (!connected || offline || Engine.Reachable) return;
        connected = false;
        room = null;
        heldRooms.Clear();
        Engine.Broadcast("OnDisconnectedFromPhoton");
    }

    public static void Disconnect()
    {
        if (!connected) return;
        connected = false;
        offline = false;
        room = null;
        heldRooms.Clear();
        Callback("OnDisconnectedFromPhoton");
    }

    /// <summary>Fails on a later frame: no other client makes rooms here.</summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!Ready("JoinRandomRoom")) return false;
        Callback("OnPhotonRandomJoinFailed", (object)new object[] { (short)32760, "No match found" });
        return true;
    }

    /// <summary>A null name gets a generated one; OnCreatedRoom then OnJoinedRoom on a later frame.</summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!Ready("CreateRoom")) return false;
        if (string.IsNullOrEmpty(roomName)) roomName = "room-" + (++roomCounter) + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        if (heldRooms.ContainsKey(roomName))
        {
            Callback("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, "A game with the specified id already exist." });
            return true;
        }
        var created = new Room(roomName, roomOptions);
        heldRooms[roomName] = created;
        Engine.Post(() =>
        {
            room = created;
            Engine.Broadcast("OnCreatedRoom");
            Engine.Broadcast("OnJoinedRoom");
        });
        return true;
    }

    /// <summary>Succeeds only for a room this client holds; else OnPhotonJoinRoomFailed on a later frame.</summary>
    public static bool JoinRoom(string roomName)
    {
        if (!Ready("JoinRoom")) return false;
        if (roomName != null && heldRooms.TryGetValue(roomName, out var held))
            Engine.Post(() => { room = held; Engine.Broadcast("OnJoinedRoom"); });
        else
            Callback("OnPhotonJoinRoomFailed", (object)new object[] { (short)32758, "Game does not exist" });
        return true;
    }

    /// <summary>The room closes (its only player leaves); OnLeftRoom on a later frame.</summary>
    public static bool LeaveRoom()
    {
        if (room == null) return false;
        heldRooms.Remove(room.name);
        room = null;
        Callback("OnLeftRoom");
        return true;
    }

    /// <summary>Loopback: only the local player's name is online (while connected).</summary>
    public static bool FindFriends(string[] friendsToFind)
    {
        if (!connected || friendsToFind == null) return false;
        Friends = friendsToFind.Select(name =>
        {
            bool me = name == playerName;
            return new FriendInfo { Name = name, IsOnline = me, Room = me && room != null ? room.name : "" };
        }).ToList();
        Callback("OnUpdatedFriendList");
        return true;
    }

    static bool Ready(string operation)
    {
        if (connected && room == null) return true;
        Debug.LogError(operation + " failed: " + (connected ? "already in a room." : "not connected."));
        return false;
    }

    internal static void Callback(string message, params object[] args) => Engine.Post(() => Engine.Broadcast(message, args));

    internal static void Merge(Hashtable into, Hashtable from)
    {
        if (from == null) return;
        foreach (var pair in from)
            if (pair.Value == null) into.Remove(pair.Key); else into[pair.Key] = pair.Value;
    }

    // RPC queue: a call is delivered on a frame after the one it was made in, in order, while the
    // message queue runs.
    static readonly Queue<(PhotonView view, string method, object[] args, int frame)> rpcs = new();

    internal static void QueueRpc(PhotonView view, string method, object[] args)
    {
        rpcs.Enqueue((view, method, args ?? Array.Empty<object>(), Engine.FrameCount));
    }

    static void Pump()
    {
        while (isMessageQueueRunning && rpcs.Count > 0 && rpcs.Peek().frame < Engine.FrameCount)
        {
            var call = rpcs.Dequeue();
            if (call.view == null) continue;   // destroyed meanwhile
            try { Deliver(call.view, call.method, call.args); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Console.Error.WriteLine(e);
                Engine.Errors.Add(e);
            }
        }
    }

    static void Deliver(PhotonView view, string method, object[] args)
    {
        var go = view.gameObject;
        foreach (var component in go.GetComponentsInChildren<MonoBehaviour>(true))
        {
            if (component == null || component.gameObject != go) continue;   // the view's own object only
            for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var target = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == method && m.IsDefined(typeof(PunRPC), true) && Fits(m.GetParameters(), args));
                if (target == null) continue;
                target.Invoke(component, args);
                return;
            }
        }
        throw new MissingMethodException("PhotonView of " + view.gameObject.name + " has no [PunRPC] method " + method +
            "(" + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)) + ")");
    }

    static bool Fits(ParameterInfo[] parameters, object[] args)
    {
        if (parameters.Length != args.Length) return false;
        for (int i = 0; i < args.Length; i++)
        {
            var p = parameters[i].ParameterType;
            if (args[i] == null ? p.IsValueType && Nullable.GetUnderlyingType(p) == null : !p.IsInstanceOfType(args[i]) && Nullable.GetUnderlyingType(p) != args[i].GetType())
                return false;
        }
        return true;
    }
}

/// <summary>A networked object's view: sends RPCs to the [PunRPC] methods on its GameObject.</summary>
public class PhotonView : MonoBehaviour
{
    /// <summary>AllViaServer reaches this client on a later frame; Others reaches nobody (loopback).</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (target == PhotonTargets.Others) return;
        PhotonNetwork.QueueRpc(this, methodName, parameters);
    }
}
