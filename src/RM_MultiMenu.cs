/*
 * Holds the match menu's panel state and the opponent's star total. Awake picks the Theme whose
 * ThemeCategory matches PlayerDat.ActiveTheme, shows only that theme's Holder and opens the main
 * menu. Panel methods switch the theme's panels and set activePage; its setter calls
 * ReklamScript.BannerGizle on page 4 and BannerGoster on any other page. When FakeMulti is set,
 * Awake stops before looking up ConnectMan and TurnMan, and the methods that use them check the
 * flag first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// A serializable string pair; MultiHangman stores the category as Key and the word as Value.
/// </summary>
[System.Serializable]
public class CustomDictionary
{
    public string Key;
    public string Value;
    public CustomDictionary(string key, string val)
    {
        Key = key;
        Value = val;
    }
}

public class RM_MultiMenu : MonoBehaviour
{
    public List<Theme> Themes = new List<Theme>();
    private int currPage;

    /// <summary>
    /// Pages: 0 main menu, 1 quick match, 2 friends, 3 connecting, 4 in game.
    /// </summary>
    public int activePage
    {
        get
        {
            return currPage;
        }
        set
        {
            if (value != 4)
            {
                ReklamScript.BannerGoster();
            }
            else
            {
                ReklamScript.BannerGizle();
            }
            currPage = value;
        }
    }

    public Theme ActiveTheme;

    [HideInInspector]
    public ConnectMan connectMan;
    [HideInInspector]
    public TurnMan turnMan;

    public bool FakeMulti;

    void Awake()
    {

        activePage = 0;
        // A theme matching PlayerDat.ActiveTheme must exist, since the following lines use the
        // result unguarded.
        ActiveTheme = Themes.Find(x => (int)x.ThemeCategory == PlayerDat.ActiveTheme);

        Themes.ForEach(x => { x.Holder.SetActive(false); });
        ActiveTheme.Holder.SetActive(true);

        OpenMainMenu();
        if (FakeMulti)
            return;

        connectMan = FindObjectOfType<ConnectMan>();
        connectMan.AssignRM_MultiMenu(this);

        turnMan = FindObjectOfType<TurnMan>();
    }

    public void QuickMatchSelect()
    {
        activePage = 1;
        ActiveTheme.MainMenu.SetActive(false);
        ActiveTheme.QuickMatchPanel.SetActive(true);
        ActiveTheme.FriendsPlayPanel.SetActive(false);
        if (!FakeMulti)
            connectMan._GameType = ConnectMan.GameType.QuickMatch;
    }

    public void FriendsPlaySelect()
    {
        activePage = 2;
        ActiveTheme.MainMenu.SetActive(false);
        ActiveTheme.QuickMatchPanel.SetActive(false);
        ActiveTheme.FriendsPlayPanel.SetActive(true);
        if(!FakeMulti)
            connectMan._GameType = ConnectMan.GameType.FriendPlay;
    }

    public void OpenMainMenu()
    {
        activePage = 0;
        ActiveTheme.MainMenu.SetActive(true);
        ActiveTheme.QuickMatchPanel.SetActive(false);
        ActiveTheme.FriendsPlayPanel.SetActive(false);
        ActiveTheme.ConnectingPanel.SetActive(false);
        ActiveTheme.SinglePlay.SetActive(false);
    }

    public void ResetToMainMenu()
    {
        SceneManager.LoadScene("multiplayer");
    }

    public void OpenGamePanel(bool connected = false)
    {
        // Resetting to the main-menu layout first turns both SinglePlay and ConnectingPanel off.
        // The lines below then show exactly one of them, ConnectingPanel while waiting and
        // SinglePlay once connected.
        OpenMainMenu();
        activePage = connected ? 4 : 3;
        ActiveTheme.MainMenu.SetActive(false);
        ActiveTheme.QuickMatchPanel.SetActive(false);
        ActiveTheme.FriendsPlayPanel.SetActive(false);

        ActiveTheme.ConnectingPanel.SetActive(!connected);
        ActiveTheme.SinglePlay.SetActive(connected);
    }

    public string SayMyName(ConnectMan.GameType gameType)
    {
        if (gameType == ConnectMan.GameType.QuickMatch)
            return ActiveTheme.MyName.text.ToLower();
        else
            return ActiveTheme.MyName_FriendsPlay.text.ToLower();
    }

    public string SayFriendsName()
    {
        return ActiveTheme.FriendName.text.ToLower();
    }

    /// <summary>
    /// Running sum of opponent stars across turns, read by MultiHangman.ShowFinalResults.
    /// </summary>
    int oppStars = 0;

    public void SetOpponentStars(int starCount)
    {
        oppStars += starCount;
        Debug.Log("OPPONENT STARS:" + oppStars);
        if (!FakeMulti)
            turnMan.DisplayScore(TwoPlayer.Opponent, oppStars);
    }

    public int GetOpponentStars()
    {
        return oppStars;
    }

    public void MatchAgain()
    {
        SceneManager.LoadScene("multiplayer");
    }

    public void GoBackMainMenu()
    {
        SceneManager.LoadScene("main_menu");
    }

    void LateUpdate()
    {

        if (Input.GetKeyDown(KeyCode.Escape) && !FakeMulti)
        {
            // Away from the main menu, Escape leaves any Photon room, disconnects and reloads the
            // multiplayer scene; on the main menu it loads main_menu instead.
            if (activePage != 0)
            {
                if (PhotonNetwork.inRoom)
                    PhotonNetwork.LeaveRoom();
                PhotonNetwork.Disconnect();
                SceneManager.UnloadSceneAsync("multiplayer");
                SceneManager.LoadScene("multiplayer");
            }
            else
            {
                SceneManager.LoadScene("main_menu");
            }
        }
    }
}
