/// <summary>
/// Chooses between a sphere and a box; the default value is Sphere.
/// </summary>
public enum ExitShape
{
    Sphere,
    Box
}
