/*
 * Connects to Photon and finds a two-player room, and starts a fake game through TurnMan when a
 * countdown runs out. UserConnect needs AssignRM_MultiMenu to have been called first, because it
 * takes the player name from that menu. It also moves state from StillInMenu to NotStarted, which
 * starts the countdown in Update. Photon callbacks then join a random room for QuickMatch, or the
 * room named after the friend for FriendPlay. When a join fails, they create a room instead.
 */
using UnityEngine;

public class ConnectMan : Photon.PunBehaviour {
    public enum GameType { QuickMatch,FriendPlay}
    public enum GameState { NotStarted,Started,NotCountFake,StillInMenu}

    public GameState state;
    public GameType _GameType;
    /// <summary>
    /// Seconds spent in NotStarted. It is reset by Start and CountFakeAgain.
    /// </summary>
    private float timer;
    private RM_MultiMenu multiMenuController;
    public float FakeTime = 5f;

    void Start () {
        timer = 0;
        state = GameState.StillInMenu;
	}

    public void CountFakeAgain()
    {
        timer = 0;
        state = GameState.NotStarted;
    }

	void Update () {
        if (state == GameState.NotStarted)
        {
            timer += Time.deltaTime;
            // With the default FakeTime of 5, InitiateFakeGame runs on the first frame after 5
            // seconds, unless other code has moved state away from NotStarted by then.
            if(timer > FakeTime)
            {
                FindObjectOfType<TurnMan>().InitiateFakeGame();
                state = GameState.Started;
            }
        }		



    }

    public void AssignRM_MultiMenu(RM_MultiMenu menu)
    {
        multiMenuController = menu;
    }

    public void UserConnect()
    {
        if(PhotonNetwork.AuthValues == null)
        {
            PhotonNetwork.AuthValues = new AuthenticationValues();
        }
        // The same name is used as both the Photon user id and the display name.
        string name = multiMenuController.SayMyName(_GameType);
        PhotonNetwork.AuthValues.UserId = name;
        PhotonNetwork.playerName = name;
        PhotonNetwork.ConnectUsingSettings(null);
        PhotonHandler.StopFallbackSendAckThread();
        PhotonNetwork.autoJoinLobby = false;
        state = GameState.NotStarted;
    }


    public override void OnConnectedToMaster()
    {
        if(_GameType == GameType.QuickMatch)
        {
            PhotonNetwork.JoinRandomRoom();
        }
        else
        {
            PhotonNetwork.JoinRoom(multiMenuController.SayFriendsName());
        }
    }

    public override void OnJoinedLobby()
    {
        // Joining the lobby leads to the same room choice as reaching the master server.
        this.OnConnectedToMaster();
    }

    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        Debug.Log("JOIN FAILED,CREATING RANDOM ROOM");
        // The room is created without a name and holds at most 2 players.
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.MaxPlayers = 2;
        PhotonNetwork.CreateRoom(null,roomOptions,null);
    }


    public override void OnJoinedRoom()
    {
        Debug.Log("JOINED TO ROOM" + PhotonNetwork.room.Name);
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        Debug.Log("JOIN FAIL");
        if (_GameType == GameType.FriendPlay)
        {
            RoomOptions roomOptions = new RoomOptions();
            roomOptions.MaxPlayers = 2;
            // For FriendPlay the fallback room is named with this player's own FriendPlay name,
            // capped at 2 players.
            PhotonNetwork.CreateRoom(multiMenuController.SayMyName(GameType.FriendPlay), roomOptions, null);
        }
    }





}
