using System.Collections;

public partial class MultiplayerScene
{
    /// <summary>
    /// A new match with the same opponent: the scores start from zero, and the next round goes to
    /// the client as a retry so that it restarts its match too.
    /// </summary>
    private IEnumerator WaitForPlayersAndRetry()
    {
        p1Score = 0;
        p2Score = 0;
        isRetry = true;
        yield return MyNetworkManager.WaitForPlayersToInitialize();
        RestartRound();
    }
}
