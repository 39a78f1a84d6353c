/*
 * Checks that switches fire in the exact order of the switches array; after switches.Length calls
 * it either triggers every Switchable or, on any mismatch, resets all switches and starts a new
 * attempt.
 */
using UnityEngine;

public class SwitchableMultiswitchPattern : Switchable
{
    public Switch[] switches;
    public Switchable[] switchables;

    int switchIndex = 0;
    bool isCorrect = true;

    public override void OnSwitch(Switch newSwitch)
    {
        // Example with [A, B, C]: the calls A, C, B fail at the second call, and after the third
        // call every switch is reset.
        if(!switches[switchIndex].Equals(newSwitch))
        {
            isCorrect = false;
        }
        switchIndex += 1;

        if(switchIndex == switches.Length)    
        {
            if(isCorrect)
            {
                foreach(Switchable s in switchables)
                {
                    s.OnSwitch(null);
                }
            }
            else
            {
                foreach(Switch s in switches)
                {
                    s.ResetSwitch();
                }
                isCorrect = true;
            }
            switchIndex = 0;
        }
        
    }
}
