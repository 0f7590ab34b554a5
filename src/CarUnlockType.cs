/// <summary>
/// How a car is unlocked. The first three follow the order of Utils.UnlockedBy, which GameManager
/// maps them to by value. DailyChallenge cars are never picked at random; Unknown cars are not listed
/// in the selection menus.
/// </summary>
public enum CarUnlockType
{
    SlotMachine,
    Achievement,
    IAP,
    DailyChallenge,
    Unknown
}
