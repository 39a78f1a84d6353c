/// <summary>
/// An ink charge, by its charge slot (0 blue, 1 green, 2 red, 3 black): Line is the blue line-drawing charge.
/// </summary>
public enum ChargeType
{
    Line = 0,
    RED = 2
}
