/// <summary>
/// How the last online session ended. A struct, so the static copy in MyNetworkManager needs no
/// setting up and its fields are assigned in place.
/// </summary>
public struct DisconnectionInfo
{
    public MultiplayerErrors error;
    public bool disconnectedMyself;
    public bool wasHost;
}
