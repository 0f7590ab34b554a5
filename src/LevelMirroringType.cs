/// <summary>
/// How a level may be mirrored: not at all, by turning the level round its vertical axis
/// (Arena.MirrorLevelByRotation), or with its own mirrored prefab under "Levels Mirrored/".
/// </summary>
public enum LevelMirroringType
{
    Nonmirrorable,
    Rotation,
    Manual
}
