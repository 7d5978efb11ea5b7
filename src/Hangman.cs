/*
 * Runs one hangman round per scene load, either alone or against one opponent. In a single game,
 * Awake fetches one word and its hint from the word server. In a two-player game the static word
 * table, position and correct-answer count outlive scene reloads. The sending side fetches the
 * whole list and sends its ids through Play Games; the receiving side gets the ids through
 * Connection and fetches each word by id; every reload starts the next word. Letter buttons call
 * ButtonPressed, which either reveals letters or removes a part. After the last word,
 * MPStepControl sends the score that Connection compares.
 */
using GooglePlayGames;
using SimpleJSON;
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Hangman : MonoBehaviour
{

    /// <summary>
    /// Letter buttons; the Text on each one gives the letter it guesses.
    /// </summary>
    public GameObject[] Buttons;
    public string keyword;
    /// <summary>
    /// One slot per letter position. It must hold at least as many entries as the longest word has
    /// letters.
    /// </summary>
    public GameObject[] Word;
    char[] output;
    /// <summary>
    /// Parts still on screen. Each wrong guess hides and removes the last one, and the round is
    /// lost when none remain.
    /// </summary>
    public GameObject[] DroppableParts;
    public GameObject FinishScreen;
    public Text FinishMessage;
    /// <summary>
    /// Count of revealed letter positions; the round is won when it equals the word length.
    /// </summary>
    public int bilinen;
    LanguageManager lg;
    public AudioClip winsound;
    public AudioClip lostsound;

    public bool RakipliOyun;
    public GameObject MultiNextScreen;
    public Button MultiNextButton;
    public Text MultiNextText;
    public Text KalanKelimeSayisi;
    Connection conn;
    /// <summary>
    /// Outgoing message buffer, cleared and refilled for each word list or score message.
    /// </summary>
    public List<byte> DataList = new List<byte>();

    string adres = "http://words.example/kelimeapp/kelime.php";
    string rakipli = "http://words.example/kelimeapp/kelimemulti.php";

    //hintleri cekecek scriptin adresi
    string hintAdres = "http://words.example/kelimeapp/hintFetch.php";
    string hintkelimeAdres = "http://words.example/kelimeapp/hintFetch.php?single=1";


    /// <summary>
    /// Static, so the table survives the reload between words. It maps word id to word; on the
    /// receiving side the words stay null, because each word is fetched by id.
    /// </summary>
    public static Dictionary<int, string> kelimeDB = new Dictionary<int, string>();
    /// <summary>
    /// Number of words started so far in this match. It is raised before Baslat, so while a word is
    /// being played it sits at listeIndex - 1.
    /// </summary>
    public static int listeIndex = 0;

    /// <summary>
    /// Correct answers in this match, sent as the score after the last word.
    /// </summary>
    public static int dogruCevapSayisi = 0;

    public int CevapSayisi()
    {
        return dogruCevapSayisi;
    }

    void Awake()
    {
        ReklamScript.BannerGizle();
        // A single game fetches its word at once; a two-player game waits for Start.
        if (!RakipliOyun)
        {
            StartCoroutine(GetFromServer());
        }
    }
    bool firstLaunch;
    /// <summary>
    /// Clears the match's static state. With giris true the room is kept, as when entering the
    /// two-player scene; otherwise the room is left as well.
    /// </summary>
    public void StatisticInstance(bool giris = false)
    {
        kelimeDB = null;
        kelimeDB = new Dictionary<int, string>();
        listeIndex = 0;
        dogruCevapSayisi = 0;
        if (!giris)
        {
            PlayGamesPlatform.Instance.RealTime.LeaveRoom();
        }
    }

    void Start()
    {
        if (RakipliOyun)
        {
            conn = Connection.Instance;
            // With 3 words and the second one starting (listeIndex 1), this shows 3 - 1 = 2 before
            // the localized suffix.
            if (kelimeDB.Count > 0)
            {
                KalanKelimeSayisi.text = (kelimeDB.Count - listeIndex).ToString() + " " + FindObjectOfType<LanguageManager>().GetTextValue("word left");

            }

            Debug.Log("ListeDEXO:" + listeIndex);
            Debug.Log("KelimeSayisi:" + kelimeDB.Count);

            

            // A reload after the first word: the ids are rebuilt from the list and passed on, so
            // the next word is fetched from the current position. After the last word there is
            // none left to fetch, and the scene waits for the opponent's score.
            if (listeIndex>0 && listeIndex < kelimeDB.Count)
            {
                List<float> ulist = new List<float>();

                foreach (int item in kelimeDB.Keys)
                {
                    ulist.Add(item);
                }
               
                VerileriCek(ulist, kelimeDB.Count);
            }
 
         

            Debug.Log("Verici:" + Storage.BenVericiMiyim);
            // First load on the sending side: fetch a list of Storage.KelimeSayisi words. The
            // receiving side's first word starts only when the ids arrive through Connection.
            if (Storage.BenVericiMiyim && RakipliOyun && listeIndex==0)
            {
               
                VerileriCek(null, Storage.KelimeSayisi);
            }




        }

    }
   public int zaman;
    /// <summary>
    /// The sending side ignores liste and passes sayi on; after its first word,
    /// GetFromMultiPlayerServer takes words from the stored table. The receiving side builds its
    /// table from the ids only for the first list (listeIndex 0), then fetches the word at the
    /// current position. On the receiving side, a call without a list only shows the failure
    /// message.
    /// </summary>
    public void VerileriCek(List<float> liste=null, int sayi = -1)
    {
        if (Storage.BenVericiMiyim)
        {

            StartCoroutine(GetFromMultiPlayerServer(null, sayi));
        }
        else if (liste != null && !Storage.BenVericiMiyim)
        {
            if (listeIndex == 0)
            {
                kelimeDB = new Dictionary<int, string>();
                foreach (float item in liste)
                {
                    // A repeated id would make Add throw, which stops filling the table at that
                    // point.
                    kelimeDB.Add((int)item, null);
                    Debug.Log("VERI: " + (int)item);
                    listeIndex = 0;
                }
            }

            StartCoroutine(GetFromMultiPlayerServer(liste, sayi));
        }
        else
        {
            FindObjectOfType<Connection>().PrintScreen(lg.GetTextValue("wordfetchfailed"), false);
        }

    }



    /// <summary>
    /// Posts the language plus either the word count (sending side, list null) or the id at
    /// listeIndex (receiving side). One of three branches, chosen by list and listeIndex, uses the
    /// reply. Each branch advances listeIndex and then starts the word with Baslat.
    /// </summary>
    IEnumerator GetFromMultiPlayerServer(List<float> list = null, int kelimesayisi = -1)
    {
        WWWForm form = new WWWForm();
       string lg = "en";
        if (Application.systemLanguage==SystemLanguage.Turkish)
        {
            lg = "tr";

        }

        form.AddField("lang", lg);

        if (list ==null)
        {
            form.AddField("alici", "1");
            form.AddField("sayi", kelimesayisi);
            
            
        }
        else
        {
            form.AddField("id", (int)list[listeIndex]);
        }

        WWW url = new WWW(rakipli, form);
        yield return url;

        if (string.IsNullOrEmpty(url.error))
        {
            
            JSONNode node = JSON.Parse(url.text);
          
               
            // First word on the sending side: the reply is an array of id and word pairs, stored
            // in order before the first word starts.
            if (list == null&&listeIndex==0)
            {
          
                for (int i = 0; i < kelimesayisi; i++)
                {
                    kelimeDB.Add(node[i]["id"].AsInt, node[i]["word"].Value);
                }

                keyword = kelimeDB.Values.ToList()[listeIndex];
                // Word list message: the marker, the count, zaman, then every id as a float. With
                // 3 words that is 1 + 4 + 4 + 12 = 21 bytes, the layout
                // Connection.OnRealTimeMessageReceived reads back.
                DataList.Clear();
                DataList.Add(73);
                DataList.AddRange((BitConverter.GetBytes((float)kelimesayisi)));
                DataList.AddRange((BitConverter.GetBytes((float)zaman)));

                for (int i = 0; i < kelimesayisi; i++)
                {
                    DataList.AddRange(BitConverter.GetBytes((float)(kelimeDB.Keys.ToList()[i])));
                }

                PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, DataList.ToArray());
           
                
                listeIndex++;
                Baslat();
              



            }
            else if (list != null)
            {
                // Receiving side: the reply carries a single word, and its hint is fetched by the
                // word text.
                keyword = node["kelime"].Value;
                IpucuCekMulti(false);
                Debug.Log("TEK KELIME CEKILIYOR!!!");
                listeIndex++;
                Baslat();
                Debug.Log("CLIENT");
            }
            else
            {
                // Later words on the sending side come from the stored table; the reply is not
                // read.
                keyword = kelimeDB.Values.ToList()[listeIndex];
                listeIndex++;
                Baslat();

            }
            

            Debug.Log("KEYWORD FETCHED:" + keyword);
        }
        else
        {
            Debug.Log(url.error);
            PrintScreen(FindObjectOfType<LanguageManager>().GetTextValue("wordfetchfailed"), false);
        }


    }


    /// <summary>
    /// Single game: one word and one hint per scene load. A reply whose word equals the error
    /// marker starts nothing.
    /// </summary>
    IEnumerator GetFromServer()
    {
        WWWForm form = new WWWForm();

        string lg = "en";
        if (Application.systemLanguage == SystemLanguage.Turkish)
        {
            lg = "tr";

        }

        form.AddField("lang",lg);

        WWW url = new WWW(adres,form);
        yield return url;

        if (string.IsNullOrEmpty(url.error))
        {
            JSONNode node = JSON.Parse(url.text);

            if (node["kelime"].Value != null)
            {
              
                if (node["kelime"].Value!= "#ERROR#") { 

                    keyword = node["kelime"].Value;

                    // If the hint contains "null", the hint text is left empty; otherwise the
                    // localized prefix is put before the hint.
                    IpucuText.text = node["hint"].Value.ToString().Contains("null") ? string.Empty : FindObjectOfType<LanguageManager>().GetTextValue("ipucu") + node["hint"].Value;
                    Debug.Log("BURADASIN!!!!!!");
                    Baslat();
                }
            }
            else
            {
                Debug.Log("Error");
            }

        }
        else
        {
            Debug.Log(url.error);
        }
    }

    void IpucuCekMulti( bool coklucek= true)
    {
        StartCoroutine(HintFetcher(coklucek));
    }

    /// <summary>
    /// Gets a hint in one of two ways: by the id of the word just started (sending side, through
    /// Baslat) or by the word text (receiving side). In the id form, a reply containing ERROR is
    /// skipped.
    /// </summary>
    IEnumerator HintFetcher( bool coklucek)
    {
        if (coklucek)
        {
            // listeIndex was raised before Baslat, so the current word's id is at listeIndex - 1;
            // for the first word that is index 0.
            int kelimeId = kelimeDB.Keys.ToList()[listeIndex - 1];
            Debug.Log("HINTFETCHER:KELIMEID=" + kelimeId+" listIndex="+listeIndex);
            WWWForm form = new WWWForm();
            form.AddField("id", kelimeId);

            WWW url = new WWW(hintAdres,form);
            yield return url;

            if (string.IsNullOrEmpty(url.error))
            {
                JSONNode node = JSON.Parse(url.text);

                if (node["hint"].Value != null)
                {
                    if (!node["hint"].Value.Contains("ERROR"))
                    {
                        IpucuText.text = node["hint"].Value.ToString().Contains("null") ? string.Empty : FindObjectOfType<LanguageManager>().GetTextValue("ipucu") + node["hint"].Value;

                        Debug.Log("COKLU CEKIM");
                    }
                }
                else
                {
                    Debug.Log("Parse Error");
                }



            }
            else
            {
                Debug.Log("Server Connection Error");
            }



        }
        else
        {
            WWWForm form = new WWWForm();
            form.AddField("kelime", keyword);

            WWW url = new WWW(hintkelimeAdres, form);
            yield return url;

            if (string.IsNullOrEmpty(url.error))
            {
                JSONNode gelen = JSON.Parse(url.text);

                if (gelen["hint"].Value != null)
                {
                    IpucuText.text = gelen["hint"].Value.ToString().Contains("null") ? string.Empty : FindObjectOfType<LanguageManager>().GetTextValue("ipucu") + gelen["hint"].Value;
                }
                else
                {
                    Debug.Log("PARSE ERROR");
                }


            }
            else
            {
                Debug.Log("SERVER CONNECTION ERROR WHILE FETCHING HINTS");
            }

        }




    }


    /// <summary>
    /// Shows one slot per letter of keyword and rebinds the letter buttons. Only the sending side
    /// fetches the hint here, because the receiving side has already asked for it by word.
    /// </summary>
    void Baslat()
    {
        output = keyword.ToCharArray();
        for (int i = 0; i < output.Length; i++)
        {
            Word[i].SetActive(true);
        }

        if (Storage.BenVericiMiyim)
        {
            IpucuCekMulti();
        }

        AssignButtons();

    }

    public void Reset()
    {

        // Reloads the active scene. In the two-player scene the static state is kept, so the next
        // word follows.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);

    }

    public void BackToMenu()
    {
        // As with Escape, a two-player game is left and its state cleared before the menu loads.
        if (SceneManager.GetActiveScene().name=="multi")
            StatisticInstance();
        SceneManager.LoadScene("menu");
    }
    /// <summary>
    /// Hides the last remaining part and shrinks the array by one. For example, with 6 parts the
    /// sixth wrong guess empties it.
    /// </summary>
    void HangmanOneMore()
    {
        DroppableParts[DroppableParts.Length - 1].SetActive(false);
        List<GameObject> l = new List<GameObject>();
        for (int i = 0; i < DroppableParts.Length - 1; i++)
        {

            l.Add(DroppableParts[i]);

        }

        DroppableParts = l.ToArray();


        // Round lost. A single game reveals the word on the finish screen. A two-player game
        // offers NEXT, which reloads the scene for the next word, and sends the score if this was
        // the last word.
        if (DroppableParts.Length <= 0)
        {
            if (SceneManager.GetActiveScene().name!="multi")
            {
                ReklamScript.InsterstitialGoster();
            }
            if (!RakipliOyun)
            {

                lg = FindObjectOfType<LanguageManager>();
                FinishMessage.text = lg.GetTextValue("YOU FAILED!");
                for (int i = 0; i < output.Length; i++)
                {
                    Word[i].GetComponentInChildren<Text>().text = output[i].ToString();
                }
                AudioSource s = gameObject.AddComponent<AudioSource>();
                s.PlayOneShot(lostsound);
                Destroy(s, lostsound.length);
                FinishScreen.SetActive(true);
            }
            else
            {
                AudioSource s = gameObject.AddComponent<AudioSource>();
                s.PlayOneShot(lostsound);
                Destroy(s, lostsound.length);
                lg = FindObjectOfType<LanguageManager>();
                PrintScreen(lg.GetTextValue("ANSWER WRONG!"),false,lg.GetTextValue("NEXT"),()=> {
                    SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                    
                });
             
                //Rakipli İse Bir sonraki kelimeye geç
                MPStepControl();
            }

        }
    }

    /// <summary>
    /// Sends the score only once every word in the table has been started, that is, after the last
    /// one. conn is set only in the two-player Start.
    /// </summary>
    public void MPStepControl()
    {
        if (listeIndex < kelimeDB.Count)
        {
        }
        else
        {
            DataList.Clear();
            DataList.Add(83);
            DataList.Add(conn.ByteCevir(dogruCevapSayisi));
            PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, DataList.ToArray());

        }
    }





    void MoreSuccess()
    {
        if (SceneManager.GetActiveScene().name != "multi")
        {
            ReklamScript.InsterstitialGoster();
        }
        lg = FindObjectOfType<LanguageManager>();
        AudioSource s = gameObject.AddComponent<AudioSource>();
        s.PlayOneShot(winsound);
        Destroy(s, winsound.length);
        if (!RakipliOyun)
        {
            FinishMessage.text = lg.GetTextValue("YOU WON!");
            FinishScreen.SetActive(true);
        }
        else
        {
            PrintScreen(lg.GetTextValue("ANSWER CORRECT!"), false, lg.GetTextValue("NEXT"), () => {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);

            });
            // Counted before MPStepControl, so a correct last word is included in the score that
            // is sent.
            dogruCevapSayisi++;
            MPStepControl();
        }
    }


    public void AssignButtons()
    {
        foreach (GameObject item in Buttons)
        {

            Button but = (item.GetComponent<Button>() == null) ? item.AddComponent<Button>() : item.GetComponent<Button>();

            string letter = item.GetComponent<Text>().text;



            // Listeners are cleared first so that calling this again does not stack duplicate
            // handlers; each handler keeps its own letter and button.
            but.onClick.RemoveAllListeners();
            but.onClick.AddListener(delegate () { ButtonPressed(letter, but.gameObject); });

        }

    }

    public void ButtonPressed(string input, GameObject obj)
    {
        // The pressed button is hidden, so each letter is guessed once. A miss removes a part, and
        // the win check runs after every press.
        obj.SetActive(false);
        bool hecineri = false;
        hecineri = recognizeLetter(input);;


        if (hecineri == false)
        {

            HangmanOneMore();
        }
        if (bilinen == output.Length)
        {
            MoreSuccess();
        }
    }

    /// <summary>
    /// Reveals every position holding the letter, adding each one to bilinen, and returns at the
    /// first match. For example, a letter that appears twice adds 2. The comparison is exact, so
    /// case must match.
    /// </summary>
    bool recognizeLetter(string letter)
    {

        for (int i = 0; i < output.Length; i++)
        {
            if (output[i].ToString() == letter)
            {
                for (int j = 0; j < output.Length; j++)
                {

                    if (output[j].ToString() == letter)
                    {
                        Word[j].GetComponentInChildren<Text>().text = letter;
                        bilinen++;
                    }
                }

                return true;



            }
        }
        return false;
    }
   
    void Update()
    {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
            // Escape in the two-player scene clears the state and leaves the room before the menu
            // loads.
            if (SceneManager.GetActiveScene().name=="multi")
            {
                StatisticInstance();
            }
            SceneManager.LoadScene("menu");
            }


    }


    public GameObject PrintScrnHolder;
    public Button PrintScrnButton;
    public Text PrintScrnText;
    public Text IpucuText;
    /// <summary>
    /// The panel is hidden before buttonAction runs. The button label is set on every call, and
    /// becomes null when no text is given.
    /// </summary>
    public void PrintScreen(string text, bool continous = true, string butonText =null, Action buttonAction =null)
    {
        PrintScrnHolder.SetActive(true);
        PrintScrnText.text = text;
        PrintScrnButton.gameObject.SetActive(!continous);
        PrintScrnButton.onClick.RemoveAllListeners();
         PrintScrnButton.GetComponentInChildren<Text>().text = butonText ;
        if (!continous)
        {
            PrintScrnButton.onClick.AddListener(delegate ()
            {
                PrintScrnHolder.SetActive(false);
                if (buttonAction != null)
                {
                    buttonAction();
                   
                }
            });
        }
      
    }
}
