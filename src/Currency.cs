/// <summary>
/// Currency codes with explicit values; no member has value 1.
/// </summary>
public enum Currency
{
    DC = 0,
    BC = 2,
    HU = 3,
    LP = 4,
    TL = 5
}
