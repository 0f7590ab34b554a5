/// <summary>
/// The match moments announced by BaseScene.GameStateChanged.
/// </summary>
public enum GameStateEvent
{
    GameStarted,
    RoundStarted,
    RoundEnded,
    GameEnded
}
