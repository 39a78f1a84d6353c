/*
 * Base for triggers whose OnSwitch passes itself to each Switchable in switchables; subclasses
 * define resetting.
 */
using UnityEngine;

public abstract class Switch : MonoBehaviour
{
    public Switchable[] switchables;
    public bool isSwitched = false;

    public void OnSwitch()
    {
        foreach (Switchable switchable in switchables)
        {
            switchable.OnSwitch(this);
        }
    }

    public abstract void ResetSwitch();
}
