// Stand-in for Google Play Games (sign-in, leaderboards, real-time multiplayer): no Google service
// here. Sign-in succeeds as the player that GPG_PLAYER names, else fails. The other phone of a
// real-time room is played by the host through PlayGamesPlatform.Remote.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        static PlayGamesClientConfiguration configuration;
        static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; private set; }
        public IRealTimeMultiplayerClient RealTime { get; private set; }
        /// <summary>The host's part: the other phone.</summary>
        public static RealTimeClient Remote { get { return (RealTimeClient)Instance.RealTime; } }
        internal string playerName;

        public static void InitializeInstance(PlayGamesClientConfiguration config) { configuration = config; }

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null) Instance = new PlayGamesPlatform();
            Instance.RealTime = Instance.RealTime ?? new RealTimeClient(Instance);
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return this; } }

        public void Authenticate(Action<bool> callback)
        {
            var player = Environment.GetEnvironmentVariable("GPG_PLAYER");
            playerName = string.IsNullOrEmpty(player) ? null : player;
            Engine.Log("[play games] sign-in " + (playerName == null ? "failed" : "as " + playerName));
            Engine.Post(() => callback(playerName != null));
        }

        /// <summary>
        /// In this stub the best score per board is kept only in memory for this process, whereas
        /// the Play Games plugin submits the score to the leaderboard service.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            long best;
            if (playerName == null) { Engine.Post(() => callback(false)); return; }
            if (!scores.TryGetValue(board, out best) || score > best) scores[board] = score;
            Engine.Log("[play games] score " + score + " reported to " + board);
            Engine.Post(() => callback(true));
        }

        /// <summary>
        /// This stub only logs the kept best scores, with the current player's name for every
        /// board, whereas the plugin opens the leaderboard screen.
        /// </summary>
        public void ShowLeaderboardUI()
        {
            Engine.Log("[play games] leaderboards: " + string.Join(", ", scores.Select(x => x.Key + " best " + x.Value + " by " + playerName)));
        }

        internal static InvitationReceivedDelegate InvitationDelegate { get { return configuration.invitationDelegate; } }
    }

    /// <summary>The real-time room: this phone and the other one, played by the host.</summary>
    public class RealTimeClient : IRealTimeMultiplayerClient
    {
        readonly PlayGamesPlatform platform;
        readonly List<Participant> participants = new List<Participant>();
        RealTimeMultiplayerListener listener;
        Participant self;
        bool waiting;
        Invitation invitation;

        internal RealTimeClient(PlayGamesPlatform platform) { this.platform = platform; }

        void Open(RealTimeMultiplayerListener roomListener)
        {
            listener = roomListener;
            participants.Clear();
            if (platform.playerName == null) { Engine.Post(() => listener.OnRoomConnected(false)); return; }
            self = new Participant(platform.playerName);
            participants.Add(self);
            waiting = true;
            Engine.Post(() => listener.OnRoomSetupProgress(20));
        }

        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener) { Open(listener); }
        public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            Engine.Log("[play games] invitation screen: choose the friends to invite");
            Open(listener);
        }

        public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener)
        {
            if (invitation == null || invitation.InvitationId != invitationId) return;
            Open(listener);
            if (self != null) Join(invitation.Inviter);
            invitation = null;
        }

        public void DeclineInvitation(string invitationId)
        {
            Engine.Log("[play games] invitation declined " + invitationId);
            invitation = null;
        }

        /// <summary>
        /// This stub sends nothing and only logs the bytes as hex, ignoring reliable, whereas the
        /// plugin delivers the data to the room's other participants.
        /// </summary>
        public void SendMessageToAll(bool reliable, byte[] data)
        {
            Engine.Log("[play games] sent " + BitConverter.ToString(data).Replace("-", ""));
        }

        public void LeaveRoom()
        {
            if (participants.Count == 0) return;
            participants.Clear();
            waiting = false;
            Engine.Log("[play games] left the room");
            var l = listener;
            Engine.Post(() => l.OnLeftRoom());
        }

        public Participant GetSelf() { return self; }
        public List<Participant> GetConnectedParticipants() { return participants.OrderBy(x => x.ParticipantId, StringComparer.Ordinal).ToList(); }

        void Join(Participant other)
        {
            participants.Add(other);
            waiting = false;
            Engine.Post(() => { listener.OnPeersConnected(new[] { other.ParticipantId }); listener.OnRoomConnected(true); });
        }

        /// <summary>The host's part: an opponent joins the room that waits for one.</summary>
        public bool OpponentJoins(string name)
        {
            if (!waiting) return false;
            Join(new Participant(name));
            return true;
        }

        /// <summary>The host's part: an invitation from name arrives.</summary>
        public void Invite(string name, bool autoAccept)
        {
            invitation = new Invitation { InvitationId = "invitation-" + name, Inviter = new Participant(name) };
            var received = invitation;
            Engine.Post(() => PlayGamesPlatform.InvitationDelegate(received, autoAccept));
        }

        Participant Opponent { get { return participants.FirstOrDefault(x => x != self); } }

        /// <summary>The host's part: the opponent sends bytes.</summary>
        public bool OpponentSends(byte[] data)
        {
            var other = Opponent;
            if (other == null) return false;
            Engine.Post(() => listener.OnRealTimeMessageReceived(true, other.ParticipantId, data));
            return true;
        }

        /// <summary>The host's part: the opponent leaves; it stays listed until the callbacks have run.</summary>
        public bool OpponentLeaves()
        {
            var other = Opponent;
            if (other == null) return false;
            Engine.Post(() =>
            {
                Engine.Guard(() => listener.OnParticipantLeft(other));
                Engine.Guard(() => listener.OnPeersDisconnected(new[] { other.ParticipantId }));
                participants.Remove(other);
            });
            return true;
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

    public struct PlayGamesClientConfiguration
    {
        internal InvitationReceivedDelegate invitationDelegate;

        public class Builder
        {
            InvitationReceivedDelegate invitationDelegate = delegate { };
            public Builder WithInvitationDelegate(InvitationReceivedDelegate invitationDelegate)
            {
                this.invitationDelegate = invitationDelegate;
                return this;
            }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { invitationDelegate = invitationDelegate }; }
        }
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Participant
    {
        public string DisplayName { get; private set; }
        public string ParticipantId { get; private set; }
        /// <summary>
        /// This stub derives the ID from the display name as "p_" plus the name, whereas in the
        /// plugin the service assigns participant IDs.
        /// </summary>
        public Participant(string displayName) { DisplayName = displayName; ParticipantId = "p_" + displayName; }
    }

    public class Invitation
    {
        public string InvitationId { get; internal set; }
        public Participant Inviter { get; internal set; }
    }

    public interface RealTimeMultiplayerListener
    {
        void OnRoomSetupProgress(float percent);
        void OnRoomConnected(bool success);
        void OnLeftRoom();
        void OnParticipantLeft(Participant participant);
        void OnPeersConnected(string[] participantIds);
        void OnPeersDisconnected(string[] participantIds);
        void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
    }

    public interface IRealTimeMultiplayerClient
    {
        void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
        void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
        void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener);
        void DeclineInvitation(string invitationId);
        void SendMessageToAll(bool reliable, byte[] data);
        void LeaveRoom();
        Participant GetSelf();
        List<Participant> GetConnectedParticipants();
    }
}

