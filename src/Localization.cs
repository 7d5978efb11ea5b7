/*
 * Sets SmartLocalization's language from the device: Turkish systems get tr-TR, all others get
 * en-US.
 */
using SmartLocalization;
using UnityEngine;

public class Localization : MonoBehaviour
{


    void Awake()
    {
        LanguageManager lg = LanguageManager.Instance;

        string laang = "en-US";
        if (Application.systemLanguage == SystemLanguage.Turkish)
        {
            laang = "tr-TR";
        }


        lg.ChangeLanguage(laang);
    }

}
