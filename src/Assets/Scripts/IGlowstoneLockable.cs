/// <summary>
/// Registered with a GlowstoneLock: told when a glowstone locks into it or leaves it.
/// </summary>
public interface IGlowstoneLockable
{
    void OnLock(SnapOnGlowstone.GlowstoneType glowstoneType);

    void OnUnlock(SnapOnGlowstone.GlowstoneType glowstoneType);
}
