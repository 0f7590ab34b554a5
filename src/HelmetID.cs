/// <summary>
/// Ids of the cars' default helmets, for inspector lists of helmets; the value is the helmet's id.
/// </summary>
public enum HelmetID
{
    Helmet1 = 1,
    Helmet2 = 2,
    Helmet3 = 3,
    Helmet4 = 4,
    Helmet5 = 5
}
