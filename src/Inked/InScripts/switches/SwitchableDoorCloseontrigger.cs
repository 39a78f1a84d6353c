/*
 * Extends SwitchableDoor so that OnSwitch only opens the door, and it closes itself once Samuel
 * enters a box offset from the door. Every 0.1 seconds while open, it checks the box, calls
 * ResetSwitch on the switch that opened it and starts CloseDoor. Repeated OnSwitch calls while
 * open are ignored, and an open request stops a pending close first.
 */
using UnityEngine;
using System.Collections;

public class SwitchableDoorCloseontrigger : SwitchableDoor {

    private bool isOpen = false;
    private Coroutine closeRoutine;
    public Vector3 triggerCenter;
    public Vector3 triggerDimensions;

    void Start()
    {
        // Unity calls only this Start, so the base setup of Rigidbody and sounds is called
        // explicitly.
        base.Start();
        startPosition = transform.position;

        StartCoroutine(CheckPlayer());
    }
    
    public override void OnSwitch(Switch newSwitch)
    {
        // Overwritten even with null, unlike the base OnSwitch.
        lastSwitch = newSwitch;

        if (isOpen == false)
        {
            if (closeRoutine != null)
            {
                StopCoroutine(closeRoutine);
                closeRoutine = null;
            }
            // OpenDoor is called directly, so the base isAtStart flag is not flipped here.
            StartCoroutine(OpenDoor());
            isOpen = true;
        }
    }

    IEnumerator CheckPlayer()
    {
        while (true)
        {
            if (isOpen == true)
            {
                Collider[] colliders = Physics.OverlapBox(transform.position + triggerCenter, triggerDimensions / 2f);
                
                foreach (Collider col in colliders)
                {
                    // isOpen is rechecked for each collider, so several Samuel colliders in one
                    // query start only one close.
                    if (isOpen == true && col.gameObject.Equals(Samuel.samuel) == true)
                    {
                        if (lastSwitch != null)
                        {
                            lastSwitch.ResetSwitch();
                        }

                        closeRoutine = StartCoroutine(CloseDoor());
                        isOpen = false;
                    }
                }
            }
           
            yield return new WaitForSeconds(0.1f);
        }
    }
}
