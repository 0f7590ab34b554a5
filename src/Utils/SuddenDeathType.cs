/*
 * Six sudden death hazards; Water and StaticWater are separate values.
 */
namespace Utils
{
    public enum SuddenDeathType { Asteroids, Cows, Spikes, Volcano, Water, StaticWater }
}
