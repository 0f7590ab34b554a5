/// <summary>
/// Where a moving sudden death hazard (water, spikes) is in its cycle.
/// </summary>
public enum SuddenDeathState
{
    Inactive,
    Descending,
    Ascending,
    FastRetracting,
    Stationary
}
