/*
 * Activates the Portal component on the same object on every OnSwitch call.
 */
using UnityEngine;

public class SwitchablePortal : Switchable
{
    public override void OnSwitch(Switch newSwitch)
    {
        GetComponent<Portal>().Activate();
    }
}
