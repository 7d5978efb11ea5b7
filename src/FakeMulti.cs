/*
 * Runs a match against a simulated opponent. It fetches five words from a web endpoint, then plays
 * five turns. A turn advances only after both the player's result (from MultiHangman through
 * MyMoveFinished) and the opponent's pre-rolled move (applied by Invoke after its random delay)
 * have arrived. TurnListener is the join point: it either shows the partial result and schedules
 * StartNextTurn five seconds later, or shows the final results after the fifth turn. Update runs a
 * 60-second turn clock that ends the turn through Screwed. Screwed is also reached when the
 * hangman is complete.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FakeMulti : MonoBehaviour
{
    private RM_MultiMenu multiMenu;
    private MultiHangman multiHangman;
    public FakeNickScriptable NickScriptable;

    private FakePlayerDestiny fakePlayer;

    /// <summary>
    /// Queried in PrepareEnvironment with request=multi; WordResult expects a JSON object whose
    /// "word" array holds items with "cat" and "word" fields.
    /// </summary>
    private string address = "http://games.example/hangman/app.php";

    /// <summary>
    /// Set by MyMoveFinished; together with fakeMadeMove it gates TurnListener, which clears both
    /// when the turn closes.
    /// </summary>
    public bool iMadeMyMove;
    public bool fakeMadeMove;
    /// <summary>
    /// 1-based turn number, also the key for looking up the opponent's move; TurnListener raising
    /// it to 6 ends the match.
    /// </summary>
    private int turnCount = 1;
    /// <summary>
    /// Stars from the player's finished word, passed on to TurnListener when the opponent's move
    /// lands after the player's.
    /// </summary>
    private int currentStars = 0;
    /// <summary>
    /// Seconds left in the current turn; it is reset to 60 when the next turn is scheduled, so the
    /// five-second result pause also counts against that turn.
    /// </summary>
    private float countTurnTime = 60;
    /// <summary>
    /// Keeps Update from calling Screwed every frame once the timer has expired, and at all once
    /// the final screen is up; StartNextTurn clears it again.
    /// </summary>
    private bool startNewTurn = false;

    /// <summary>
    /// Both lookups must come before PrepareEnvironment, because WordResult uses them when the
    /// response arrives.
    /// </summary>
    private void Start()
    {
        multiMenu = FindObjectOfType<RM_MultiMenu>();
        multiHangman = FindObjectOfType<MultiHangman>();
        PrepareEnvironment();
    }

    private void PrepareEnvironment()
    {
        // All five opponent moves are rolled here, before any word is known.
        fakePlayer = new FakePlayerDestiny(NickScriptable.GetRandomNick());
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("request", "multi");
        StartCoroutine(WebCom.GetData(address, WordResult, parameters));
    }

    private void WordResult(string response)
    {
        JSONNode parsed = JSON.Parse(response);
        multiHangman.WordList.Clear(); 
        // A null parse leaves the list empty, which falls into the error branch below.
        for (int i = 0; parsed != null && i < parsed["word"].Count; i++)
        {
            multiHangman.WordList.Add(new CustomDictionary((string)parsed["word"][i]["cat"], (string)parsed["word"][i]["word"]));
        }

        // Exactly five words are needed, one per turn, since each BeginNextTurn consumes the next
        // entry. Any other count, including zero from a failed request, shows an alert whose OK
        // reloads the multiplayer scene.
        if (multiHangman.WordList.Count != 5)
        {
            MobileNativePopups.OpenAlertDialog("Connection error", "Please check your connection, it appears to be there is no valid connection.", "OK", () => { SceneManager.LoadScene("multiplayer"); });
        }
        else
        {
            multiMenu.OpenGamePanel(true);
            if (multiMenu.ActiveTheme.PlayerOneName == null)
                Debug.Log("HAA");
            // Falls back to "Me" when the "nick" preference is missing or empty.
            multiMenu.ActiveTheme.PlayerOneName.text = PlayerPrefs.HasKey("nick") && !string.IsNullOrEmpty(PlayerPrefs.GetString("nick")) ? PlayerPrefs.GetString("nick") : "Me";
            multiMenu.ActiveTheme.PlayerTwoName.text = fakePlayer.GetPlayersNick();
            multiMenu.ActiveTheme.PlayerOneScore.text = "0";
            multiMenu.ActiveTheme.PlayerTwoScore.text = "0";
            ScheduleFakeMovement();
            multiHangman.BeginNextTurn();
        }
    }

    void ScheduleFakeMovement()
    {
        Debug.Log("TURN:" + turnCount);
        // Example: if turn 2's move has SpentTurnTime 7.3, the opponent scores 7.3 seconds after
        // that turn starts, unless Screwed cancels the pending call first.
        Invoke("ApplyScheduledMovement", fakePlayer.GetMove(turnCount).SpentTurnTime);
    }

    void ApplyScheduledMovement()
    {
        // Adds this turn's 0 to 3 stars to the opponent's displayed total; SetOpponentStars keeps
        // the separate running sum that ShowFinalResults compares against.
        fakePlayer.CurrentScore += fakePlayer.GetMove(turnCount).TurnStarScore;
        fakeMadeMove = true;
        DisplayScore(multiHangman.TotalStars, fakePlayer.CurrentScore);
        multiMenu.SetOpponentStars(fakePlayer.GetMove(turnCount).TurnStarScore);
        // Waits three seconds, then checks whether the player has also finished. If the player
        // finished first, it passes that player's stars.
        StartCoroutine(TurnListenerNumerator(currentStars));
    }

    IEnumerator TurnListenerNumerator(int count)
    {
        yield return new WaitForSeconds(3);
        TurnListener(count);
    }

    public void DisplayScore(int myScore, int fakePlayerScore)
    {
        multiMenu.ActiveTheme.PlayerOneScore.text = myScore.ToString();
        multiMenu.ActiveTheme.PlayerTwoScore.text = fakePlayerScore.ToString();
    }

    /// <summary>
    /// Called by MultiHangman when the player completes a word. If the opponent has already moved,
    /// the turn closes at once.
    /// </summary>
    internal void MyMoveFinished(int currentMoveStars)
    {
        this.currentStars = currentMoveStars;
        DisplayScore(multiHangman.TotalStars, fakePlayer.CurrentScore);
        multiHangman.ChangeStateOfKeyboardAvoider(true, multiMenu.ActiveTheme.KeyboardComplex);
        iMadeMyMove = true;
        TurnListener(currentMoveStars);
    }

    void TurnListener(int currentMoveStars)
    {
        if (iMadeMyMove && fakeMadeMove)
        {
            turnCount++;
            currentStars = 0;
            iMadeMyMove = false;
            fakeMadeMove = false;
            // Turns 1 to 5 get a partial result, and the next turn starts after five seconds,
            // matching MultiHangman's result-screen countdown.
            if (turnCount <= 5)
            {
                multiMenu.ActiveTheme.MultiPartialResultScreen.SetActive(true);
                multiHangman.TurnOverResultScreen(currentMoveStars);
                countTurnTime = 60;
                Invoke("StartNextTurn", 5);
            }
            else
            {
                startNewTurn = true;
                multiMenu.ActiveTheme.ResultScreen.SetActive(true);
                multiHangman.ShowFinalResults(PlayerPrefs.HasKey("nick") && !string.IsNullOrEmpty(PlayerPrefs.GetString("nick")) ? PlayerPrefs.GetString("nick") : "Me", fakePlayer.GetPlayersNick());
            }
        }
    }

    /// <summary>
    /// The opponent's next move is scheduled before the word is laid out. startNewTurn is cleared
    /// so that the timer, reset to 60 earlier, can end this turn again.
    /// </summary>
    void StartNextTurn()
    {
        multiMenu.ActiveTheme.MultiPartialResultScreen.SetActive(false);
        multiHangman.ChangeStateOfKeyboardAvoider(false, multiMenu.ActiveTheme.KeyboardComplex);
        ScheduleFakeMovement();
        startNewTurn = false;
        multiMenu.OpenGamePanel(true);
        multiHangman.BeginNextTurn();
    }

    /// <summary>
    /// Ends the turn with zero stars for the player, from a full hangman or from the timer. The
    /// opponent's pending move is cancelled, so the opponent scores nothing this turn. Unlike
    /// TurnListener, this does not wait for either move flag.
    /// </summary>
    internal void Screwed()
    {
        CancelInvoke("ApplyScheduledMovement");
        // Before turn 5, the next turn follows in five seconds; from turn 5 on, the match ends
        // here.
        if (turnCount < 5)
        {
            multiMenu.ActiveTheme.MultiPartialResultScreen.SetActive(true);
            multiHangman.TurnOverResultScreen(0);
            currentStars = 0;
            iMadeMyMove = false;
            fakeMadeMove = false;
            countTurnTime = 60;
            turnCount++;
            Invoke("StartNextTurn", 5);
        }
        else
        {
            startNewTurn = true;
            multiMenu.ActiveTheme.ResultScreen.SetActive(true);
            multiHangman.ShowFinalResults(PlayerPrefs.HasKey("nick") && !string.IsNullOrEmpty(PlayerPrefs.GetString("nick")) ? PlayerPrefs.GetString("nick") : "Me", fakePlayer.GetPlayersNick());
        }
    }

    void Update()
    {
        if (countTurnTime > 0)
            countTurnTime -= Time.deltaTime;
        else if (countTurnTime <= 0 && !startNewTurn)
        {
            startNewTurn = true;
            Screwed();
        }

        // Escape abandons the match by reloading the multiplayer scene.
        if (Input.GetKeyDown(KeyCode.Escape))
            SceneManager.LoadScene("multiplayer");
    }

    /// <summary>
    /// The simulated opponent: a nick and five moves fixed at construction. Each move is a turn
    /// number, a star score and the delay before that score lands.
    /// </summary>
    [System.Serializable]
    private class FakePlayerDestiny
    {
        public int CurrentScore;
        private string nick;
        private List<Movement> moves = new List<Movement>();

        public FakePlayerDestiny(string _nick)
        {
            for (int i = 1; i < 6; i++)
            {
                // Random.Range with ints excludes the maximum, so stars are 0 to 3. The float
                // overload includes it, so delays fall between 5 and 11 seconds.
                moves.Add(new Movement { TurnNumber = i, TurnStarScore = Random.Range(0, 4), SpentTurnTime = Random.Range(5f, 11f) });
            }
            nick = _nick;
            // Falls back to "John Doe" when the supplied nick is null or empty.
            if (string.IsNullOrEmpty(nick))
                nick = "John Doe";
        }

        public Movement GetMove(int moveIndex)
        {
            // Returns null when no move carries that turn number.
            return moves.Find(x => x.TurnNumber == moveIndex);
        }

        public string GetPlayersNick()
        {
            return nick;
        }

        [System.Serializable]
        public class Movement
        {
            public int TurnNumber;
            public int TurnStarScore;
            public float SpentTurnTime;
        }
    }
}
