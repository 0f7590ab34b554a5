namespace Utils
{
    /// <summary>
    /// How an arena is unlocked; the first values match UnlockedBy.
    /// </summary>
    public enum UnlockMethod { SlotMachine, Achievement, IAP, NotInMenu }
}
