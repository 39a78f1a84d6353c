/// <summary>
/// Picks a sphere or a box shape; an unset value defaults to Sphere.
/// </summary>
public enum KillAreaShape
{
    Sphere,
    Box
}
