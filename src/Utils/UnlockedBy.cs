/*
 * Unlock ways, in the same order and values as UnlockMethod's first three.
 */
namespace Utils
{
    public enum UnlockedBy { SlotMachine, Achievement, IAP }
}
