/*
 * Forwards a toggle to every listed Switchable only when the all-switched state of its switches
 * changes: once when all become switched, and again when any of them is later switched off.
 */
using UnityEngine;

public class SwitchableMultiswitch : Switchable
{
    public Switch[] switches;
    public Switchable[] switchables;
    bool isSwitched = false;

    public override void OnSwitch(Switch newSwitch)
    {
        // With an empty switches array allSwitched stays true, so the first call fires the
        // targets.
        bool allSwitched = true;
        foreach (Switch s in switches)
        {
            if (!s.isSwitched)
            {
                allSwitched = false;
            }
        }
        if (isSwitched != allSwitched)
        {
            isSwitched = allSwitched;
            foreach (Switchable s in switchables)
            {
                s.OnSwitch(null);
            }
        }
    }
}
