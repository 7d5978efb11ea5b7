/*
 * Connects the game to Google Play Games real-time multiplayer and carries a two-player match from
 * the menu to its result. Awake keeps one instance across scene loads and activates the platform.
 * Login, QuickPlay, InviteGame and the invitation callbacks open a room, and OnRoomConnected picks
 * which side sends the word list before it loads the "multi" scene. During play
 * OnRealTimeMessageReceived handles two kinds of message: the word id list, which goes to
 * Hangman.VerileriCek, and each side's correct-answer count, which is answered once and compared
 * in Sonuclandir. Status text goes through PrintScreen, which uses the menu's panel or the
 * Hangman's panel, depending on the active scene.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using SmartLocalization;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class Connection : MonoBehaviour,RealTimeMultiplayerListener {
    public GameObject PrintScrnHolder;
    public Text PrintScrnText;
    public Button PrintScrnButton;

    public GameObject MainMenu;
    public GameObject MultiplayerMenu;
    LanguageManager lg;

    public GameObject InvitationConfirmationScreen;
    public Text Invitor;

    public static Connection _instance;

    public bool VerilerAlindiMi;
    /// <summary>
    /// Guards the score exchange. Once it is set, later score messages are ignored, so each side
    /// replies to a score and resolves the match only once.
    /// </summary>
    public bool SonucAlindiMi;
    /// <summary>
    /// Word ids from the latest list message; each new list message replaces this with a new list.
    /// </summary>
    public List<float> dexo = new List<float>();

    /// <summary>
    /// Kept by OnInvitationReceived so that InviteResult, called later from the confirmation
    /// screen, accepts or declines that same invitation.
    /// </summary>
    Invitation mIncomingInvitation;
    void Awake()
    {
        // The object must survive the load of the "multi" scene, because room callbacks keep
        // coming to this listener after the scene changes. When the menu loads again, its own
        // Connection, wired to its panels, replaces the one kept from before.
        if (_instance != null && _instance != this)
            Destroy(_instance.gameObject);
        _instance = this;
        DontDestroyOnLoad(gameObject);
        InitGPGServices();
        
    }
    void Start()
    {
        lg = FindObjectOfType<LanguageManager>();
    }
    /// <summary>
    /// Returns the kept instance. If Awake has not run yet, or the kept object was destroyed, it
    /// falls back to a scene search.
    /// </summary>
    public static Connection Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<Connection>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Registers OnInvitationReceived for incoming invitations, then activates Play Games as the
    /// Social platform, so Login's Social.localUser.Authenticate goes through it. This has to run
    /// before any RealTime call.
    /// </summary>
    void InitGPGServices()
    {
   
        PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration
            .Builder()
              .WithInvitationDelegate(OnInvitationReceived)
            .Build();     
        
        PlayGamesPlatform.InitializeInstance(configuration);    
    
       PlayGamesPlatform.DebugLogEnabled = true;    
     
        PlayGamesPlatform.Activate();
    }

    /// <summary>
    /// Signs the player in first. If the platform asks for auto-accept, the invitation is accepted
    /// at once; otherwise it is stored and the confirmation screen shows the inviter's name.
    /// Accepting passes this object as the room listener.
    /// </summary>
    void OnInvitationReceived(Invitation invitation, bool shouldAutoAccept)
    {
        Login();
      
        mIncomingInvitation = invitation;
        if (shouldAutoAccept)
        {
            PrintScreen(lg.GetTextValue("Connecting..."),true);
            PlayGamesPlatform.Instance.RealTime.AcceptInvitation(invitation.InvitationId,this);   
        }
        else
        {
            Invitor.text = invitation.Inviter.DisplayName + " " + FindObjectOfType<LanguageManager>().GetTextValue("invited you to play");
            InvitationConfirmationScreen.SetActive(true);

        }
    }

    /// <summary>
    /// Precondition: OnInvitationReceived has already stored an invitation, because both branches
    /// use its id.
    /// </summary>
    public void InviteResult(bool accept)
    {
        if (accept)
        {
            PrintScreen(lg.GetTextValue("Connecting..."),true);
            PlayGamesPlatform.Instance.RealTime.AcceptInvitation(mIncomingInvitation.InvitationId,this);   
        }
        else
        {
            PlayGamesPlatform.Instance.RealTime.DeclineInvitation(mIncomingInvitation.InvitationId);     
        }


    }

    /// <summary>
    /// The result is shown as a message with a button. Only in the "menu" scene are the panels
    /// swapped: success shows the multiplayer menu, and failure keeps the main menu.
    /// </summary>
    public void Login()
    {
        Social.localUser.Authenticate(success => {
            if (success)
            {
                PrintScreen(lg.GetTextValue("Connetion Established"),false);
            }
            else
            {
                PrintScreen(lg.GetTextValue("Connection Error"), false);
            }

            if (SceneManager.GetActiveScene().name == "menu")
            {
                MainMenu.SetActive(!success);
                MultiplayerMenu.SetActive(success);
                
            }
        });
    }
	public void QuickPlay()
	{
   
        // Requests a random match with exactly one opponent (minimum and maximum both 1) and
        // variant 0. Progress and the outcome come back through OnRoomSetupProgress and
        // OnRoomConnected.
        PlayGamesPlatform.Instance.RealTime.CreateQuickGame(1, 1,0,this);
        PrintScreen(lg.GetTextValue("Connecting..."), true);

    }
    /// <summary>
    /// The first byte tells the two message kinds apart; empty messages and any other first byte
    /// are ignored.
    /// </summary>
    public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
    {
        // handle the message 
        if (data!=null && data.Length > 0)
        {
            if (data[0]==73)
            {
                // data[0] == "I" olanlar veri yollama islemidir
                Debug.Log("NEW DATA RECEIVED");
                // Word list layout: a marker byte, then the count as a 4-byte float at offset 1, a
                // second float at offset 5, and one 4-byte float id per word from offset 9. Nine
                // bytes is therefore the shortest message read.
                if (data.Length < 9)
                {
                    return;
                }
                float sayi = BitConverter.ToSingle(data, 1);
                float zama = BitConverter.ToSingle(data, 5);
                // Only ids that are wholly present are read, whatever the count says. For a count
                // of 3 a full message is 1 + 4 + 4 + 3 * 4 = 21 bytes, and mevcut is (21 - 9) / 4
                // = 3. Cut to 17 bytes, mevcut would be 2 and the third id would be skipped.
                int mevcut = (data.Length - 9) / 4;
                dexo = new List<float>();
                for (int i = 0; i < sayi && i < mevcut; i++)
                {
                    dexo.Add(BitConverter.ToSingle(data, 9 + (i * 4)));
                }
                foreach (float item in dexo)
                {
                    Debug.Log("RECEIVED:" + item);
                }

                VerilerAlindiMi = true;
                // Hands the ids to the Hangman in the "multi" scene. On the receiving side it
                // turns them into its word table and fetches the first word.
                FindObjectOfType<Hangman>().VerileriCek(dexo);
            }
            else if (data[0]==83 && data.Length > 1)
            {
                int gelen = 0;
                gelen = SayiyaCevir((char)data[1]);
                // The first score message seen is answered with this side's own count and then
                // resolved. The side that sent first still gets this reply, resolves on it and
                // replies once more. That last reply is dropped here, because the flag is already
                // set.
                if (!SonucAlindiMi)
                {
                    SonucAlindiMi = true;
                    List<byte> dat = new List<byte>();
                    dat.Add(83);
                    dat.Add(ByteCevir(FindObjectOfType<Hangman>().CevapSayisi()));
                    PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, dat.ToArray());
                    Sonuclandir(gelen);
                }
                
            }
        }
    }

    /// <summary>
    /// Turns the score character back into a count. 'A' to 'H' give 1 to 8, 'J' gives 9, and any
    /// other character, 'I' included, gives 0.
    /// </summary>
    public int SayiyaCevir(char dat)
    {
        int sayi = 0;
        switch (dat)
        {
            case 'A':
                sayi = 1;
                break;
            case 'B':
                sayi = 2;
                break;
            case 'C':
                sayi = 3;
                break;
            case 'D':
                sayi = 4;
                break;
            case 'E':
                sayi = 5;
                break;
            case 'F':
                sayi = 6;
                break;
            case 'G':
                sayi = 7;
                break;
            case 'H':
                sayi = 8;
                break;
            case 'J':
                sayi = 9;
                break;
            default:
                sayi = 0;
                break;
        }
        return sayi;
    }

    /// <summary>
    /// Sending counterpart of SayiyaCevir. MPStepControl and the reply in OnRealTimeMessageReceived
    /// put its result in the score message's second byte, where the other side decodes it. Counts
    /// outside 1 to 9, 0 included, take the default case.
    /// </summary>
    public byte ByteCevir(int sayi)
    {
        byte dat;
        switch (sayi)
        {
            case 1:
                dat = 65;
                break;
            case 2:
                dat = 66;
                break;
            case 3:
                dat = 67;
                break;
            case 4:
                dat = 68;
                break;
            case 5:
                dat = 69;
                break;
            case 6:
                dat = 70;
                break;
            case 7:
                dat = 71;
                break;
            case 8:
                dat = 72;
                break;
            case 9:
                dat = 74;
                break;
            default:
                dat = 90;
                break;
        }
        return dat;
    }

    /// <summary>
    /// Compares this side's count with the opponent's. A higher own count shows the win message;
    /// otherwise the lost message is shown. Each button action calls StatisticInstance, which
    /// clears the static game state and leaves the room, then calls
    /// ReklamScript.InsterstitialGoster and loads the menu.
    /// </summary>
    void Sonuclandir(int dogrucevap)
    {
        Hangman hg = FindObjectOfType<Hangman>();
        LanguageManager lg = FindObjectOfType<LanguageManager>();
        
        Debug.Log("SEN:" + hg.CevapSayisi() + "|KARSITARAF:" + dogrucevap);
        if (hg.CevapSayisi() > dogrucevap)
        {
            //Kazandin
            hg.PrintScreen(lg.GetTextValue("YOU WON!"),false,lg.GetTextValue("FINISH"), () =>
            {
                hg.StatisticInstance();
                PlayGamesPlatform.Instance.RealTime.LeaveRoom();
                ReklamScript.InsterstitialGoster();
                SceneManager.LoadScene("menu");
            });
            
        }
        else if (hg.CevapSayisi() < dogrucevap)
        {
            //Kaybettin
            hg.PrintScreen(lg.GetTextValue("YOU LOST!"), false, lg.GetTextValue("FINISH"),()=> {
                     hg.StatisticInstance();
                     PlayGamesPlatform.Instance.RealTime.LeaveRoom();
                    ReklamScript.InsterstitialGoster();
                    SceneManager.LoadScene("menu");
            });
        }
        else
        {
            //Berabere
            hg.PrintScreen(lg.GetTextValue("YOU LOST!"), false, lg.GetTextValue("FINISH"), () => {
                hg.StatisticInstance();
                PlayGamesPlatform.Instance.RealTime.LeaveRoom();
                ReklamScript.InsterstitialGoster();
                SceneManager.LoadScene("menu");
            });
        }
    }

    public void OnLeftRoom()
    {
        
    }

    public void OnParticipantLeft(Participant participant)
    {
        // The leaving participant is named by the callback itself, since it may already be gone
        // from the connected participants that GetOpponent reads.
        PrintScreen(participant.DisplayName +" "+ lg.GetTextValue("left the game"),true);
        // Kapat runs one second later, so this message stays on screen until then.
        Invoke("Kapat",1);
    }

    public void OnPeersConnected(string[] participantIds)
    {
       
    }

    public void OnPeersDisconnected(string[] participantIds)
    {
        // The opponent's name comes from Storage.Yourname, set in OnRoomConnected.
        PrintScreen(Storage.Yourname + " " + lg.GetTextValue("left the game"), true);
        Invoke("Kapat",1);
    }

    public void InviteGame()
    {
        PrintScreen("If your friends is in game,they get a notification to play",false);
        // Opens the platform's invitation screen for exactly one opponent. The room then reports
        // through the same listener callbacks as QuickPlay.
        PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(1, 1, 0, this);
       
    }



    /// <summary>
    /// Shared exit after a player leaves or room setup fails. If a Hangman is present, its
    /// StatisticInstance clears the static state and leaves the room before the menu loads.
    /// </summary>
    void Kapat()
    {
        if (FindObjectOfType<Hangman>())
        {
            FindObjectOfType<Hangman>().StatisticInstance();
        }
      
        SceneManager.LoadScene("menu");
    }

    public  void OnRoomConnected(bool success)
    {
        PrintScreen(success?"Room Created":"Room couldnt created",true);
        if (success)
        {
            // Both sides run this. The side that finds itself first in its connected participant
            // list becomes the sender, which fetches the words and sends their ids.
            Storage.Myname = GetSelf().DisplayName;
            Storage.Yourname = GetOpponent().DisplayName;
            Storage.BenVericiMiyim = (GetPlayers()[0] == GetSelf());

            // LoadScene completes on the next frame. A Hangman found here is therefore the one
            // from the scene still open (there is none in "menu"), and the call only resets the
            // static game state without leaving the room.
            SceneManager.LoadScene("multi");
            if (FindObjectOfType<Hangman>())
                FindObjectOfType<Hangman>().StatisticInstance(true);
        }
        else
        {
            // On failure, Kapat returns to the menu after one second.
            Invoke("Kapat", 1);
        }
    }

    public  void OnRoomSetupProgress(float percent)
    {
        // The waiting message appears only when the reported progress is exactly 20; any other
        // value changes nothing.
        if (percent== 20)
        {
            PrintScreen("Rakip Bekleniyor", true);
        }
        else
        {
            
        }
    }


    /// <summary>
    /// Removes the local player from the connected list and returns the first remaining entry. At
    /// least one other participant must be connected, or the index throws.
    /// </summary>
    public Participant GetOpponent()
    {
        List<Participant> katilimcilar = GetPlayers();
        katilimcilar.Remove(GetSelf());
        return katilimcilar[0];
    }

    public Participant GetSelf()
    {
        return PlayGamesPlatform.Instance.RealTime.GetSelf();
    }

    public List<Participant> GetPlayers()
    {
        return PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
    }


    /// <summary>
    /// In the "multi" scene the text goes to the Hangman's panel; elsewhere the menu panel shows
    /// it. A non-continuous message gets a button that runs buttonAction, if there is one, and then
    /// hides the panel. Listeners are cleared first, so an earlier message's action cannot fire
    /// with a later message.
    /// </summary>
    public void PrintScreen(string text, bool continous = true, Action buttonAction = null)
    {
        if (SceneManager.GetActiveScene().name == "multi")
        {
            FindObjectOfType<Hangman>().PrintScreen(text,continous);
        }
        else
        {
            PrintScrnText.text = text;
            PrintScrnButton.gameObject.SetActive(!continous);
            PrintScrnButton.onClick.RemoveAllListeners();
            if (!continous)
            {
                PrintScrnButton.onClick.AddListener(delegate ()
                {
                    if (buttonAction != null)
                    {
                        buttonAction();

                    }
                    PrintScrnHolder.SetActive(false);
                });
            }
            PrintScrnHolder.SetActive(true);
        }
  
    }
}
