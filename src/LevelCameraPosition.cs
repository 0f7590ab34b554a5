/// <summary>
/// Where a round puts the level camera; Custom leaves it where it is.
/// </summary>
public enum LevelCameraPosition
{
    Default,
    Motordrome,
    Custom
}
