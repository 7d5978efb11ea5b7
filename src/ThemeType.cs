/// <summary>
/// The four themes, ids 0 to 3; theme 0 is always owned.
/// </summary>
public enum ThemeType { ThemeA, ThemeB, ThemeC, ThemeD }
