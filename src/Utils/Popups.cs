/*
 * Eight popup kinds, with Info as the zero value.
 */
namespace Utils
{
    public enum Popups { Info, NotifyPopup, ImageWithDescriptionPopup, TextWithCoinShowerPopup, WinPopup, ItemUnlockedPopup, DailyChallengeReward, Gift }
}
