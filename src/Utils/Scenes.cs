namespace Utils
{
    /// <summary>
    /// Main is the "Game" scene.
    /// </summary>
    public enum Scenes { Menu, Main }
}
