/// <summary>
/// The wheel slots of the drawn objects beyond the four blue ones (0-3): the green blower, the red fire,
/// and the slots they turn into with the turbine (FREEZE) or a black charge (TANK, UNDERWATER); see ObjectsScript.InstObject.
/// </summary>
public enum SketchType {
	FLAMETHROWER = 4,
	BOMB = 5,
	FREEZE = 6,
	TANK = 7,
	UNDERWATER = 8
}
