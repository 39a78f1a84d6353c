/// <summary>
/// Something that burns; a fire sketch may be drawn inside it when CanDrawFireInsideObject is true.
/// </summary>
public interface IBurnable
{
    bool CanDrawFireInsideObject();
}
