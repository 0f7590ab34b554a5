/*
 * Four game modes, with Classic as the default zero value.
 */
namespace Utils
{
    public enum GameMode { Classic, Multiplayer, Koth, Football }
}
