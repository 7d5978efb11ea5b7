/// <summary>
/// Two values naming this player and the opponent.
/// </summary>
public enum TwoPlayer { Me, Opponent }
