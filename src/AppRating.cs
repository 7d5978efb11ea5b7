using UnityEngine;

/// <summary>
/// Opens the game's store page so the player can rate it.
/// </summary>
public class AppRating : MonoBehaviour {

    public string StoreUrl = "market://details?id=com.example.hangman";

    public void Open()
    {
        Application.OpenURL(StoreUrl);
    }
}
