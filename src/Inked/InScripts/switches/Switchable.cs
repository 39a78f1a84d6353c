/*
 * Base for objects driven by a Switch; subclasses can record the switch that last triggered them.
 */
using UnityEngine;

public abstract class Switchable : MonoBehaviour
{
    protected Switch lastSwitch;
	
	public abstract void OnSwitch(Switch newSwitch);
}
