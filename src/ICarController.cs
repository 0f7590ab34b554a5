/// <summary>
/// What drives a car: a human, the CPU or the online opponent. CarBehavior polls it every frame.
/// </summary>
public interface ICarController
{
    /// <summary>Throttle from -1 to 1; positive drives the car to the left.</summary>
    float GetControl();

    /// <summary>Above 0 asks for a jump.</summary>
    float GetJump(GameUI ui);

    /// <summary>Releases what the controller holds (event subscriptions) when its car goes.</summary>
    void Destroy();
}
