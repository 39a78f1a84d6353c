/// <summary>
/// Ink colours by their charge slot, as ObjectCreationProjectile.CreateProjectile takes them.
/// </summary>
public static class Colour
{
    public const int BlueColour = 0;
    public const int YellowColour = 1;
    public const int RedColour = 2;
    public const int BlackColour = 3;
}
