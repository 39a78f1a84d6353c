/// <summary>
/// Something the freeze ray freezes.
/// </summary>
public interface IFreezable {
	void Freeze();
}
