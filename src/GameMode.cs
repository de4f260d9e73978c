/// <summary>
/// Selects the current game mode: Classic, Arcade, or replay of a saved match.
/// </summary>
public enum GameMode
{
    Classic,
    Arcade,
    Match
}
