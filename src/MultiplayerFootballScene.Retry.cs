using System.Collections;

public partial class MultiplayerFootballScene
{
    /// <summary>
    /// A new match with the same opponent: the goals start from zero, and the round restarts once
    /// both players are ready.
    /// </summary>
    private IEnumerator WaitForPlayersAndRetry()
    {
        _gman.footballScore1 = 0;
        _gman.footballScore2 = 0;
        yield return MyNetworkManager.WaitForPlayersToInitialize();
        RestartRound();
    }
}
