/// <summary>
/// Values shared between the menu, the connection and the two-player game across scene loads.
/// </summary>
public static class Storage
{
    public static string Myname;
    public static string Yourname;
    /// <summary>
    /// True on the phone that fetches the word list and sends it to the other one.
    /// </summary>
    public static bool BenVericiMiyim;
    /// <summary>
    /// Number of words in a two-player game.
    /// </summary>
    public static int KelimeSayisi = 3;
}
