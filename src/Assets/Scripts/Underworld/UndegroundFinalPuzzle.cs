/*
 * Opens a door once every glowstone lock holds a glowstone of the matching type. Start registers
 * this object with each lock, and the locks then report through OnLock and OnUnlock. When the
 * count of matching locks reaches the number of locks, a one-time coroutine waits, slides the
 * object forward, plays a sound, turns it, triggers the switchable and dissolves it. It then keeps
 * fading a mask based on the player's height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UndegroundFinalPuzzle : MonoBehaviour, IGlowstoneLockable
{
    public GlowstoneLock[] glowstoneLocks;
    public SnapOnGlowstone.GlowstoneType glowType;
    public Switchable switchable;
    public MeshRenderer maskRenderer;

    /// <summary>
    /// Net count of matching locks: OnLock adds one and OnUnlock subtracts one.
    /// </summary>
    int numberOfLocked;

    /// <summary>
    /// Keeps the sequence to a single run, even if a lock is removed and placed again afterwards.
    /// </summary>
    bool isDone;

    [FMODUnity.EventRef]
    public string soundClip = "event:/Inked/Act 2/Underworld/Key/Unlock";

    // Use this for initialization
    void Start()
    {
        foreach (GlowstoneLock g in glowstoneLocks)
        {
            g.RegisterLockable(this);
        }
    }

    public void OnLock(SnapOnGlowstone.GlowstoneType type)
    {
        if (type == glowType)
        {
            numberOfLocked++;
            if (!isDone && numberOfLocked == glowstoneLocks.Length)
            {
                isDone = true;
                StartCoroutine(UnlockDoor());
            }
        }
    }

    public void OnUnlock(SnapOnGlowstone.GlowstoneType type)
    {
        if (type == glowType)
        {
            numberOfLocked--;
        }
    }

    IEnumerator UnlockDoor()
    {
        yield return new WaitForSeconds(2);

        Vector3 startPos = transform.position;
        Vector3 endPos = transform.position + Vector3.forward * 7;

        // Factor rises 0.5 per second, so the slide of 7 units takes about two seconds.
        for (float factor = 0; factor < 1; factor += Time.deltaTime * 0.5f)
        {
            transform.position = Vector3.Lerp(startPos, endPos, factor);
            yield return null;
        }

        StartCoroutine(PlaySound());

        Quaternion startRot = transform.rotation;
        Quaternion endRot = transform.rotation * Quaternion.Euler(0, 0, 90);

        // Factor rises 1 per second, so the 90-degree turn takes about one second.
        for (float factor = 0; factor < 1; factor += Time.deltaTime)
        {
            transform.rotation = Quaternion.Lerp(startRot, endRot, factor);
            yield return null;
        }

        switchable.OnSwitch(null);

        StartCoroutine(InkedUtils.Dissolve(gameObject, 1, 3));

        Color startMaskColor = maskRenderer.material.color;
        Color endMaskColor = maskRenderer.material.color;
        endMaskColor.a = 0;
        // Runs for as long as the coroutine lives. Alpha falls with the player's height above this
        // object, reaching zero at 10 units; 5 units above gives half the starting alpha.
        while (true)
        {
            if (Samuel.samuelTran.position.y > transform.position.y)
            {
                float param = Mathf.Abs(Samuel.samuelTran.position.y - transform.position.y);

                maskRenderer.material.color = Color.Lerp(startMaskColor, endMaskColor, param / 10);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Started without being awaited, so the sound plays half a second into the rotation.
    /// </summary>
    IEnumerator PlaySound()
    {
        yield return new WaitForSeconds(0.5f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClip, transform.position);
    }
}
