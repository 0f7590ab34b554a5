/*
 * The one kind of reward an ad can grant: UseCowBall.
 */
namespace Utils
{
    public enum AdRewardType { UseCowBall }
}
