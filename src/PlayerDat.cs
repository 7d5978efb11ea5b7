/*
 * Stores player progress in PlayerPrefs under four keys: hints, owned themes, active theme and
 * rating state. On the first read of a missing key, each getter saves a default (10 hints, themes
 * "0", theme 0, not rated) so later reads find it. Every setter saves immediately.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public static class PlayerDat{

    public static int HintCount
    {
        get
        {
            if (PlayerPrefs.HasKey("hint"))
                return PlayerPrefs.GetInt("hint");
            else
            {
                PlayerPrefs.SetInt("hint", 10);
                PlayerPrefs.Save();
                return 10;
            }
        }
        set
        {
            // Negative values are dropped silently, so the stored count cannot go below zero.
            if(value >= 0)
            {
                PlayerPrefs.SetInt("hint", value);
                PlayerPrefs.Save();
            }
        }
    }

    public static string ThemeList
    {
        get
        {
            if (PlayerPrefs.HasKey("themeList"))
                return PlayerPrefs.GetString("themeList");
            else
            {
                PlayerPrefs.SetString("themeList", "0");
                PlayerPrefs.Save();
                return "0";
            }
        }
        set
        {
            // Assigning merges rather than replaces. Assigning "2" to "0|1" stores "0|1|2", and
            // assigning "1" again leaves it unchanged; nothing here can remove an id.
            var list = ThemeList.Split('|').ToList();
            if(!list.Contains(value))
                list.Add(value);
            StringBuilder sb = new StringBuilder();
            list.ForEach(x => sb.Append((sb.Length != 0 ? "|" : string.Empty) + x));
            PlayerPrefs.SetString("themeList", sb.ToString());
            PlayerPrefs.Save();
        }
    }

    public static int ActiveTheme
    {
        get
        {
            if (PlayerPrefs.HasKey("activeTheme"))
                return PlayerPrefs.GetInt("activeTheme");
            else
            {
                PlayerPrefs.SetInt("activeTheme", 0);
                PlayerPrefs.Save();
                return 0;
            }
        }
        set
        {
            PlayerPrefs.SetInt("activeTheme", value);
            PlayerPrefs.Save();
        }
    }

    public static bool MarketRatingComplete {
        get
        {
            if (PlayerPrefs.HasKey("ratingComplete"))
                return PlayerPrefs.GetInt("ratingComplete") == 1 ? true : false;
            else
            {
                PlayerPrefs.SetInt("ratingComplete", 0);
                PlayerPrefs.Save();
                return false;
            }
        }
        set{
            PlayerPrefs.SetInt("ratingComplete",value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
