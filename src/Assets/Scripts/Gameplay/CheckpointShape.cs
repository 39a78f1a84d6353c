/// <summary>
/// Chooses a sphere or box shape; Sphere is zero, the default.
/// </summary>
public enum CheckpointShape {
	Sphere,
	Box
}
