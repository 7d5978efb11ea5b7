/*
 * Runs a two-player match over PunTurnManager. When a second player joins, the master client
 * fetches five words from the web server, and turn 1 copies them to the other client, which
 * answers "OK". Turns 2 to 6 each play one word, and each player's finished move is their star
 * count. The master starts each next turn 5 seconds after a turn completes until turn 6 ends,
 * which shows the final results. Words, oppName and ThisTurnsStars carry data between the
 * callbacks, and gameFinished tells the disconnect handler whether a match is still running.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Photon;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TurnMan : PunBehaviour, IPunTurnManagerCallbacks
{
    private PunTurnManager turnManager;
    private RM_MultiMenu multiMenuController;
    private MultiHangman multiHangman;
    /// <summary>
    /// The local player's stars for the current turn, shown on the partial result screen.
    /// </summary>
    public int ThisTurnsStars;
    private bool gameFinished;
    [HideInInspector]
    public string ServerAdress = "http://hangman.example/hangman/app.php";
    /// <summary>
    /// A form dictionary reused for each request. WebCom empties it after a successful response,
    /// and it is cleared again before each use.
    /// </summary>
    Dictionary<string, string> requests = new Dictionary<string, string>();
    /// <summary>
    /// The master fills this from the server; the other client fills it from the turn-1 move.
    /// </summary>
    List<CustomDictionary> Words = new List<CustomDictionary>();
    string oppName = string.Empty;
    
    private void Start()
    {
        this.turnManager = gameObject.AddComponent<PunTurnManager>();
        this.turnManager.TurnManagerListener = this;
        // Turns that run past 60 seconds lead to OnTurnTimeEnds.
        this.turnManager.TurnDuration = 60f;
        this.multiMenuController = FindObjectOfType<RM_MultiMenu>();
        this.multiHangman = FindObjectOfType<MultiHangman>();
    }

    /// <summary>
    /// Both clients reach this, but only the master fetches words.
    /// </summary>
    public void StartTurn() //AS MASTER SEND WORDS
    {
        if (PhotonNetwork.isMasterClient)
        {
            requests.Clear();
            requests.Add("request", "multi"); // Gönderilecek değer
            StartCoroutine(WebCom.GetData(ServerAdress, WordResponse, requests));
        }
        var connMan = FindObjectOfType<ConnectMan>();
        connMan.state = ConnectMan.GameState.NotCountFake;
    }

    /// <summary>
    /// WebCom passes null on error. The expected body has a "word" array whose items hold "word"
    /// and "cat". Unless exactly five entries arrive, BeginTurn is not called and the match stays
    /// at turn 0.
    /// </summary>
    private void WordResponse(string obj)
    {
        //JSON PARSE, ADD TO MULTI   HANGMAN AND BEGIN TURN
        if (string.IsNullOrEmpty(obj))
        {
            Debug.Log("WEB CONNECTION ERROR\n" + obj);
            return;
        }

        var jsonResponse = SimpleJSON.JSON.Parse(obj);
        Words.Clear();
        if (obj.Contains("word") && jsonResponse["word"].Count > 0)
        {
            for (int i = 0; i < jsonResponse["word"].Count; i++)
            {
                Debug.Log(jsonResponse["word"][i]["word"].Value + "|" + jsonResponse["word"][i]["cat"].Value);
                Words.Add(new CustomDictionary(jsonResponse["word"][i]["cat"].Value, jsonResponse["word"][i]["word"].Value));
            }
            if (Words.Count == 5)
            {
                multiHangman.WordList = Words;
                turnManager.BeginTurn();
            }
            else
                Debug.Log("SOMETHING WRONG ABOUT WORDS LIST PARSING");
        }
        else
            Debug.Log("WEB CONNECTION ERROR\n" + obj);
    }

    /// <summary>
    /// Each entry is written as Key,Value and the entries are joined by '|'. The receiver splits
    /// them the same way and passes the parts to the constructor in the same order, so no word or
    /// category may contain ',' or '|'.
    /// </summary>
    public void MakeInitTurn() //SEND WORDS (CATEGORY VE WORD AYRI AYRI GÖNDERİLECEK)
    {
        StringBuilder sb = new StringBuilder();
        foreach (var word in Words)
        {    
            sb.Append((sb.Length != 0 ? "|" : string.Empty)+ word.Key+","+ word.Value);
        }

        if (PhotonNetwork.isMasterClient)
            turnManager.SendMove(sb.ToString(), true);
        else
            Invoke("VerifyWordBroadcastRecievingSignal", 1f);
    }

    /// <summary>
    /// Polls every second until the master's list has arrived through OnPlayerFinished, then
    /// confirms with "OK".
    /// </summary>
    void VerifyWordBroadcastRecievingSignal()
    {
        if (Words.Count == 5)
        {
            turnManager.SendMove("OK", true);
        }
        else
            Invoke("VerifyWordBroadcastRecievingSignal", 1f);
    }

    public void MakeSelectionTurn(int star)
    {
        // The star count is sent as a finished move, and it is read back with an int cast from
        // turn 2 onward.
        turnManager.SendMove(star, true);
    }

    /// <summary>
    /// Acts only while in a room with two players and an unfinished match. Apart from Escape
    /// leaving the room, the checks below only log.
    /// </summary>
    private void Update()
    {
        if (PhotonNetwork.inRoom == false)
        {
            return;
        }

        if (PhotonNetwork.room.PlayerCount > 1)
        {
            if (this.turnManager.IsOver)
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                PhotonNetwork.LeaveRoom();
            }

            if (this.turnManager.Turn > 0 && !this.turnManager.IsCompletedByAll)
            {
                PhotonPlayer playerWithFinishedTurn = PhotonNetwork.player.GetNext();
                if (this.turnManager.GetPlayerFinishedTurn(playerWithFinishedTurn))
                {
                    Debug.Log("TURN ON ME");
                }

                if (playerWithFinishedTurn != null && (playerWithFinishedTurn.IsInactive))
                {
                    Debug.Log("TURN ON REMOTE");
                }
            }
        }
    }


    #region PunTurnManager

    public void OnPlayerFinished(PhotonPlayer photonPlayer, int turn, object move)
    {
        Debug.Log("OnTurnFinished: " + photonPlayer + " turn: " + turn + " action: " + move);
        // The master's name always goes on PlayerOne and the other client's on PlayerTwo, which
        // matches the mapping in DisplayScore.
        if (turn == 1)//KELİME ARALARINDA KOPYALAMA
        {
            if (!PhotonNetwork.isMasterClient)
            {
                // A word list without '|' is ignored here, so the polling in
                // VerifyWordBroadcastRecievingSignal keeps waiting.
                if(!string.IsNullOrEmpty(move.ToString()) && move.ToString().Contains("|")){
                    var splitResults = ((string)move).Split('|');
                    var dict = new List<CustomDictionary>();
                    foreach (var item in splitResults)
                    {
                        var kv = item.Split(',');
                        dict.Add(new CustomDictionary(kv[0],kv[1]));
                    }
                    Words = dict;
                    multiHangman.WordList = Words;
                    multiMenuController.ActiveTheme.PlayerOneName.text = photonPlayer.NickName;
                    multiMenuController.ActiveTheme.PlayerTwoName.text = PhotonNetwork.playerName;
                    oppName = photonPlayer.NickName;
                }
            }
            else
            {
                if (move.ToString() == "OK")
                {
                    Debug.Log("BROADCAST VERIFIED");
                    multiMenuController.ActiveTheme.PlayerOneName.text = PhotonNetwork.playerName;
                    multiMenuController.ActiveTheme.PlayerTwoName.text = photonPlayer.NickName;
                    oppName = photonPlayer.NickName;
                }
            }
            DisplayScore(TwoPlayer.Me, 0);
            DisplayScore(TwoPlayer.Opponent, 0);
            multiMenuController.OpenGamePanel(false);
        }


        // From turn 2 onward every move is an int star count.
        if (turn <= 1) return;
        if (photonPlayer.IsLocal)
        {
            Debug.Log("GONDERILDI:" + move);
            this.ThisTurnsStars = (int)move;
            multiHangman.ChangeStateOfKeyboardAvoider(true, multiMenuController.ActiveTheme.KeyboardComplex);
        }
        else
        {
            Debug.Log("ALINDI:" + move);
            multiMenuController.SetOpponentStars((int)move);
            // A remote finish raises the keyboard avoider only if the local player has already
            // finished; the local finish raises it either way.
            if (turnManager.GetPlayerFinishedTurn(PhotonNetwork.player))
            {
                multiHangman.ChangeStateOfKeyboardAvoider(true, multiMenuController.ActiveTheme.KeyboardComplex);
            }
        }
    }
    /// <summary>
    /// "Me" maps to PlayerOne on the master and to PlayerTwo on the other client, so each player's
    /// score sits beside their own name.
    /// </summary>
    public void DisplayScore(TwoPlayer twoPlayer, int score){
        if (PhotonNetwork.isMasterClient)
        {
            if (twoPlayer == TwoPlayer.Me)
                multiMenuController.ActiveTheme.PlayerOneScore.text = score.ToString();
            else
                multiMenuController.ActiveTheme.PlayerTwoScore.text = score.ToString();
        }
        else
        {
            if (twoPlayer == TwoPlayer.Me)
                multiMenuController.ActiveTheme.PlayerTwoScore.text = score.ToString();
            else
                multiMenuController.ActiveTheme.PlayerOneScore.text = score.ToString();
        }

    }

    /// <summary>
    /// Every move is sent as finished, so this callback for unfinished moves has nothing to do.
    /// </summary>
    public void OnPlayerMove(PhotonPlayer player, int turn, object move)
    {

    }

    public void OnTurnBegins(int turn)
    {
        if (turn == 1)
            MakeInitTurn();
        else if (turn > 1)
        {
            multiHangman.ChangeStateOfKeyboardAvoider(false, multiMenuController.ActiveTheme.KeyboardComplex);
            multiMenuController.ActiveTheme.MultiPartialResultScreen.SetActive(false);
            multiMenuController.OpenGamePanel(true);
            multiHangman.BeginNextTurn();
        }
    }

    /// <summary>
    /// The master's delayed BeginATurn also runs after turn 1, so the first word starts 5 seconds
    /// after the word exchange.
    /// </summary>
    public void OnTurnCompleted(int turn)
    {
        if (turn > 1 && turn < 6)
        {
            multiMenuController.ActiveTheme.MultiPartialResultScreen.SetActive(true);
            multiHangman.TurnOverResultScreen(ThisTurnsStars);
        }

        if (turn >= 6)
        {
            multiMenuController.ActiveTheme.ResultScreen.SetActive(true);
            multiHangman.ShowFinalResults(PhotonNetwork.player.NickName, oppName);
            // Set here so that the disconnect expected after the final result does not reset the
            // scene.
            gameFinished = true;
            ReklamScript.InsterstitialGoster();
        }
        if (PhotonNetwork.isMasterClient)
        {
            if (turn < 6) Invoke("BeginATurn", 5f);
        } 

    }

    private void BeginATurn()
    {
        // Runs only through Invoke, which is why the disconnect handler can cancel it by name.
        turnManager.BeginTurn();
    }

    public void OnTurnTimeEnds(int turn)
    {
        Debug.Log("TURN TIME OVER");
        // Fires when the 60-second turn duration set in Start runs out.
        multiHangman.TimeUp();
    }

    #endregion

    #region callbacks

    public override void OnJoinedRoom()
    {
        // The joining player also calls StartTurn, but only the master fetches words.
        if (PhotonNetwork.room.PlayerCount == 2)
        {
            if (turnManager.Turn == 0)
            {
                // when the room has two players, start the first turn (later on, joining players won't trigger a turn)
                this.StartTurn();
            }
        }
        else
        {
            // With fewer than two players, the game panel stays closed while waiting.
            multiMenuController.OpenGamePanel(false);
        }
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (PhotonNetwork.room.PlayerCount == 2 && turnManager.Turn == 0) {
            var conn = GetComponent<ConnectMan>();
            // In friend play, a player whose nickname differs from the expected friend's is
            // disconnected and the room keeps waiting.
            if(conn._GameType == ConnectMan.GameType.FriendPlay && multiMenuController.SayFriendsName() != newPlayer.NickName){
                PhotonNetwork.CloseConnection(newPlayer);
                Debug.Log("NOT APPROPERIATE PLAYER DETECTED, KICKING...\n Expected:" + multiMenuController.SayFriendsName() + "\n FOUND:" + newPlayer.NickName);
                multiMenuController.OpenGamePanel(false);
                return;
            }
			Debug.Log("OPPONENT FOUND,MATCH STATING...");
            // when the room has two players, start the first turn (later on, joining players won't trigger a turn)
            this.StartTurn();
        }
    }


    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // After the final result a disconnect is expected, and before the first turn (a kicked
        // player) there is no match yet, so nothing is reset.
        if (gameFinished || turnManager.Turn == 0) return;
        Debug.Log("OPPONENT DISCONNECTED,STOPPING GAME...");
        // Stops the master's pending next turn before the room is left.
        CancelInvoke("BeginATurn");
        multiHangman.WordList.Clear();
        multiMenuController.OpenMainMenu();
        PhotonNetwork.LeaveRoom();
        multiMenuController.connectMan.CountFakeAgain();
        multiHangman.Index = -1;
        multiHangman.WordList.Clear();
        multiHangman.Word = string.Empty;
        multiHangman.Category = string.Empty;
        multiHangman.ResetScene();
        // The opponent's running star total goes back to zero as well.
        multiMenuController.SetOpponentStars(-multiMenuController.GetOpponentStars());
        MobileNativePopups.OpenAlertDialog("Player Quit", "Your opponent quit from game, finding another match now...", "OK");
    }

    #endregion

    /// <summary>
    /// Acts only for quick match: it saves the player's nickname under "nick" and loads the
    /// "fakeMulti" scene.
    /// </summary>
    public void InitiateFakeGame()
    {
        if (multiMenuController.connectMan._GameType == ConnectMan.GameType.QuickMatch)
        {
            PlayerPrefs.SetString("nick", multiMenuController.SayMyName(multiMenuController.connectMan._GameType));
            PlayerPrefs.Save();
            SceneManager.LoadScene("fakeMulti");
        }
    }
}
