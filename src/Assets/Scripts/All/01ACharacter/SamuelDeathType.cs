/// <summary>
/// How Samuel dies or gets hurt. FallInHole is first: Samuel.SamDie treats the default value as falling in a hole.
/// </summary>
public enum SamuelDeathType
{
    FallInHole,
    /// <summary>
    /// Members are numbered by position, so inserting one shifts every later value.
    /// </summary>
    Spikes,
    HardKick,
    HardFall,
    Heat,
    Freeze,
    Gasplant,
    Drown,
    DrownOverhead,
    ForestTree,
    InsideCollider,
    Crocodile
}
