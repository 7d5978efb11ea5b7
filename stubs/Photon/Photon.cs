// Stand-in for Photon PUN (a game server in the cloud): rooms live in this program's memory, the
// first player in a room is its master, and callbacks reach every active PunBehaviour a frame after
// the call that causes them. The other player is played by the host through PhotonNetwork.Remote.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Photon
{
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
    }
}

public class AuthenticationValues
{
    public string UserId;
}

public class RoomOptions
{
    public byte MaxPlayers;
}

public class TypedLobby { }

public class PhotonHandler
{
    public static void StopFallbackSendAckThread() { }
}

public class PhotonPlayer
{
    static int lastId;
    public int ID { get; private set; }
    public string NickName { get; internal set; }
    public bool IsLocal { get; internal set; }
    /// <summary>
    /// Always false here, while in PUN a player who drops out of a room that keeps inactive players
    /// reports true until they rejoin or time out.
    /// </summary>
    public bool IsInactive { get { return false; } }
    internal PhotonPlayer(string nick, bool isLocal) { ID = ++lastId; NickName = nick; IsLocal = isLocal; }

    /// <summary>The next player in the room by id, wrapping round; null outside a room.</summary>
    public PhotonPlayer GetNext()
    {
        var room = PhotonNetwork.room;
        if (room == null) return null;
        var others = room.players.OrderBy(x => x.ID).ToList();
        return others.FirstOrDefault(x => x.ID > ID) ?? others.FirstOrDefault(x => x != this);
    }

    public override string ToString() { return "'" + NickName + "'"; }
}

public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int maxPlayers;
    internal PunTurnManager.State turn = new PunTurnManager.State();
    public string Name { get; internal set; }
    public int PlayerCount { get { return players.Count; } }
    internal PhotonPlayer Master { get { return players.FirstOrDefault(); } }
}

public static class PhotonNetwork
{
    static readonly List<Room> rooms = new List<Room>();
    static int lastRoom;
    static bool connected;
    public static AuthenticationValues AuthValues;
    public static bool autoJoinLobby = true;
    public static PhotonPlayer player = new PhotonPlayer("", true);
    public static Room room { get; private set; }
    public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
    public static bool inRoom { get { return room != null; } }
    public static bool isMasterClient { get { return room != null && room.Master == player; } }

    internal static void Callback(Action<Photon.PunBehaviour> callback)
    {
        Engine.Post(() =>
        {
            foreach (var b in Engine.FindAll<Photon.PunBehaviour>().ToList())
                if (b.enabled) Engine.Guard(() => callback(b));
        });
    }

    /// <summary>
    /// The game version is ignored here, while PUN keeps clients of different game versions apart.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        Leave();
        connected = true;
        Engine.Log("[photon] connecting as " + playerName);
        Callback(b => { if (autoJoinLobby) b.OnJoinedLobby(); else b.OnConnectedToMaster(); });
        return true;
    }

    static void Enter(Room target)
    {
        target.players.Add(player);
        room = target;
        Engine.Log("[photon] joined room " + target.Name + " (" + target.PlayerCount + " players)");
        Callback(b => b.OnJoinedRoom());
    }

    static bool Open(Room r) { return r.PlayerCount > 0 && (r.maxPlayers == 0 || r.PlayerCount < r.maxPlayers); }

    /// <summary>
    /// This joins even when not connected and then returns false, while PUN refuses to join unless
    /// the client is connected and ready on the master server.
    /// </summary>
    public static bool JoinRandomRoom()
    {
        var target = rooms.FirstOrDefault(Open);
        if (target == null) Callback(b => b.OnPhotonRandomJoinFailed(new object[] { 32760, "No match found" }));
        else Enter(target);
        return connected;
    }

    public static bool JoinRoom(string roomName)
    {
        var target = rooms.FirstOrDefault(x => x.Name == roomName && Open(x));
        if (target == null) Callback(b => b.OnPhotonJoinRoomFailed(new object[] { 32758, "Game does not exist" }));
        else Enter(target);
        return connected;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        // A taken name gives false here at once, with no callback; PUN sends the request, returns
        // true and reports the clash later through OnPhotonCreateRoomFailed.
        if (roomName != null && rooms.Any(x => x.Name == roomName))
        {
            Engine.Log("[photon] a room named " + roomName + " exists already");
            return false;
        }
        // Only OnJoinedRoom follows here, while PUN calls OnCreatedRoom first for the player who
        // created the room.
        Enter(NewRoom(roomName, roomOptions == null ? 0 : roomOptions.MaxPlayers));
        return true;
    }

    static Room NewRoom(string roomName, int maxPlayers)
    {
        var created = new Room { Name = roomName ?? "room" + (++lastRoom), maxPlayers = maxPlayers };
        rooms.Add(created);
        return created;
    }

    static void Leave()
    {
        if (room == null) return;
        var left = room;
        left.players.Remove(player);
        if (left.PlayerCount == 0) rooms.Remove(left);
        room = null;
        Engine.Log("[photon] left room " + left.Name);
    }

    /// <summary>
    /// No callback follows here, while PUN calls OnLeftRoom and then reconnects to the master
    /// server.
    /// </summary>
    public static bool LeaveRoom() { Leave(); return true; }

    /// <summary>Forgets every room, for a fresh start.</summary>
    public static void Reset()
    {
        rooms.Clear();
        room = null;
        connected = false;
    }

    /// <summary>
    /// No callback follows here, while PUN calls OnDisconnectedFromPhoton.
    /// </summary>
    public static void Disconnect()
    {
        Leave();
        connected = false;
    }

    public static bool CloseConnection(PhotonPlayer kickPlayer)
    {
        if (!isMasterClient) return false;
        Engine.Log("[photon] closed the connection of " + kickPlayer.NickName);
        Remote.Leave(kickPlayer.NickName);
        return true;
    }

    /// <summary>The host's part: the other player, who uses the same rooms.</summary>
    public static class Remote
    {
        /// <summary>The other player of that nick in the local player's room.</summary>
        static PhotonPlayer Find(string nick) { return room == null ? null : room.players.FirstOrDefault(x => !x.IsLocal && x.NickName == nick); }

        public static void OpenRoom(string roomName, string nick)
        {
            var created = NewRoom(roomName, 2);
            created.players.Add(new PhotonPlayer(nick, false));
            Engine.Log("[photon] " + nick + " opened room " + created.Name);
        }

        public static bool Join(string nick)
        {
            if (room == null || !Open(room)) return false;
            var other = new PhotonPlayer(nick, false);
            room.players.Add(other);
            Engine.Log("[photon] " + nick + " joined room " + room.Name);
            Callback(b => b.OnPhotonPlayerConnected(other));
            return true;
        }

        public static bool Leave(string nick)
        {
            var other = Find(nick);
            if (other == null) return false;
            room.players.Remove(other);
            if (room.PlayerCount == 0) rooms.Remove(room);
            Engine.Log("[photon] " + nick + " left room " + room.Name);
            Callback(b => b.OnPhotonPlayerDisconnected(other));
            return true;
        }

        /// <summary>The other player begins a turn, as the room's master.</summary>
        public static bool BeginTurn()
        {
            if (room == null || room.Master.IsLocal) return false;
            room.turn.Begin(room);
            return true;
        }

        public static bool Move(string nick, object move)
        {
            var other = Find(nick);
            if (other == null || room.turn.Number == 0) return false;
            room.turn.Move(room, other, move, true);
            return true;
        }
    }
}

public interface IPunTurnManagerCallbacks
{
    void OnTurnBegins(int turn);
    void OnTurnCompleted(int turn);
    void OnPlayerMove(PhotonPlayer player, int turn, object move);
    void OnPlayerFinished(PhotonPlayer player, int turn, object move);
    void OnTurnTimeEnds(int turn);
}

/// <summary>
/// Turns shared by the room: the master begins each turn; a turn is completed once every player
/// in the room has finished it, and times out once after TurnDuration seconds.
/// </summary>
public class PunTurnManager : Photon.PunBehaviour
{
    internal class State
    {
        public int Number;
        public float Start;
        public bool TimeOutSent;
        public readonly HashSet<PhotonPlayer> Finished = new HashSet<PhotonPlayer>();

        public void Begin(Room room)
        {
            Number++;
            Start = Time.time;
            TimeOutSent = false;
            Finished.Clear();
            int n = Number;
            Engine.Log("[photon] turn " + n + " begins");
            Each(x => x.OnTurnBegins(n));
        }

        public void Move(Room room, PhotonPlayer player, object move, bool finished)
        {
            int n = Number;
            Engine.Log("[photon] turn " + n + " move by " + player.NickName + ": " + move);
            if (!finished) { Each(x => x.OnPlayerMove(player, n, move)); return; }
            Finished.Add(player);
            Each(x => x.OnPlayerFinished(player, n, move));
            if (room.players.All(Finished.Contains)) Each(x => x.OnTurnCompleted(n));
        }

        static void Each(Action<IPunTurnManagerCallbacks> callback)
        {
            PhotonNetwork.Callback(b =>
            {
                var manager = b as PunTurnManager;
                if (manager != null && manager.TurnManagerListener != null) callback(manager.TurnManagerListener);
            });
        }
    }

    public IPunTurnManagerCallbacks TurnManagerListener;
    public float TurnDuration = 20f;

    State Current { get { return PhotonNetwork.room == null ? new State() : PhotonNetwork.room.turn; } }
    public int Turn { get { return Current.Number; } }
    public bool IsOver { get { return Turn > 0 && Time.time - Current.Start >= TurnDuration; } }
    public bool IsCompletedByAll { get { return PhotonNetwork.room != null && Turn > 0 && PhotonNetwork.room.players.All(Current.Finished.Contains); } }
    public bool GetPlayerFinishedTurn(PhotonPlayer player) { return player != null && Current.Finished.Contains(player); }

    public void BeginTurn() { if (PhotonNetwork.room != null) Current.Begin(PhotonNetwork.room); }

    public void SendMove(object move, bool finished)
    {
        if (PhotonNetwork.room != null && !GetPlayerFinishedTurn(PhotonNetwork.player))
            Current.Move(PhotonNetwork.room, PhotonNetwork.player, move, finished);
    }

    void Update()
    {
        var state = Current;
        if (IsOver && !state.TimeOutSent && !IsCompletedByAll)
        {
            state.TimeOutSent = true;
            int n = state.Number;
            if (TurnManagerListener != null) TurnManagerListener.OnTurnTimeEnds(n);
        }
    }
}
