/// <summary>
/// The remake's screens; PageManager starts on the first one.
/// </summary>
public enum Page { MainScreen, CategorySelectionScreen, GameScreen, ResultScreen, ThemeScreen }
