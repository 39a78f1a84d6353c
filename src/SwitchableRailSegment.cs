/*
 * Toggles where a rail segment leads: each OnSwitch sets that segment's next either to newNext or
 * back to the value it had at Start, swaps both switch renderers to the matching material pair,
 * and plays a one-shot sound at this object's position.
 */
using UnityEngine;

public class SwitchableRailSegment : Switchable
{
    public Rail rail;
    public int railSegmentId;
    public int newNext;

    public Material startSwitchMat1;
    public Material startSwitchMat2;

    public Material altSwitchMat1;
    public Material altSwitchMat2;

    public Renderer switchRenderer1;
    public Renderer switchRenderer2;

    [FMODUnity.EventRef]
    public string soundClip = "event:/Inked/Act 2/Desert/Railroad/Rail switch";

    /// <summary>
    /// Captured in Start; this is the value restored on every second switch.
    /// </summary>
    private int oldNext;
    /// <summary>
    /// False while the segment still has its Start value and the start materials.
    /// </summary>
    private bool statePhase = false;

    private void Start()
    {
        oldNext = rail.railSegments[railSegmentId].next;
        switchRenderer1.material = startSwitchMat1;
        switchRenderer2.material = startSwitchMat2;
    }

    public override void OnSwitch(Switch newSwitch)
    {
        FMODUnity.RuntimeManager.PlayOneShot(soundClip, transform.position);

        if(!statePhase)
        {
            rail.railSegments[railSegmentId].next = newNext;
            switchRenderer1.material = altSwitchMat1;
            switchRenderer2.material = altSwitchMat2;
        }
        else
        {
            rail.railSegments[railSegmentId].next = oldNext;
            switchRenderer1.material = startSwitchMat1;
            switchRenderer2.material = startSwitchMat2;
        }
        statePhase = !statePhase;
    }
}
