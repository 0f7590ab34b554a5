/// <summary>
/// Why the last online match ended; the 2P menu shows the matching message.
/// </summary>
public enum MultiplayerErrors
{
    None,
    OpponentLeft,
    OpponentLeftMidGame,
    NetworkProblem
}
