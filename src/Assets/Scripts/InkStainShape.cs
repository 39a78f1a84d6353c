/// <summary>
/// Selects a sphere or box shape; a field left unset reads Sphere.
/// </summary>
public enum InkStainShape
{
    Sphere,
    Box
}
