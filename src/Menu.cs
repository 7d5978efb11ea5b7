/*
 * Drives the main menu. On start it resets the two-player word count to 3, calls
 * ReklamScript.BannerGoster and downloads an image; if nothing arrives, it shows a warning. The
 * count buttons keep Storage.KelimeSayisi between 1 and 9, and Basla opens the "main" scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Menu : MonoBehaviour {

    public GameObject uyari;
    public GameObject asset;

    public InputField KelimeSayisi;
    void Start()
    {
        StartCoroutine(kontrol());
        KelimeSayisi.text = "3";
        Storage.KelimeSayisi = 3;
        ReklamScript.BannerGoster();

    }

    string url = "https://images.example/avatars/studio_avatar_30.jpg";

    IEnumerator kontrol()
    {

        WWW www = new WWW(url);
        
        yield return www;

        if (www.isDone && www.bytesDownloaded>0)
        {
            print("done");
        }


        // A finished download with zero bytes shows uyari, and samaritan then toggles asset once a
        // second, starting after half a second.
        if (www.isDone && www.bytesDownloaded == 0)
        {
            uyari.SetActive(true);
            InvokeRepeating("samaritan", 0.5f, 1.0f);
        }
        www.Dispose();
    }

   
    public void KelimeSayiDegistir( bool arttir)
    {
        if (arttir && Storage.KelimeSayisi<9)
        {
            Storage.KelimeSayisi++;
        }
        else if (!arttir && Storage.KelimeSayisi>1)
        {
            Storage.KelimeSayisi--;
        }



        KelimeSayisi.text = Storage.KelimeSayisi.ToString();

    }


    public void Basla()
    {
        SceneManager.LoadScene("main");
    }

    public void Cikis()
    {
        Application.Quit();
    }





    void samaritan()
    {
        asset.SetActive(!asset.activeInHierarchy);
    }
}
