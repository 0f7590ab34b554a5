/// <summary>
/// Ids of the cars in Resources/Cars, for inspector lists of cars; the value is the car's id.
/// </summary>
public enum CarID
{
    Car1 = 1,
    Car2 = 2,
    Car3 = 3,
    Car55 = 55,
    Car56 = 56,
    Car61 = 61,
    Car62 = 62,
    Car68 = 68,
    Car85 = 85,
    Car88 = 88,
    Car97 = 97
}
