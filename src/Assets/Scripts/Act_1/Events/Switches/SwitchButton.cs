/*
 * Pressed by anything entering its trigger, with three exceptions: Samuel and his footstep
 * placeholder when blockSamuel is set, bodies moving slower than 0.3 horizontally, and the object
 * named Water. On a press it sinks the button 0.1, plays a sound and notifies its switchables a
 * second later.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;

public class SwitchButton : Switch
{
    public Transform buttonTran;
    public bool blockSamuel;

    [EventRef]
    public string soundClip = "event:/Inked/Act 1/Interactable/Button";

    private void OnTriggerEnter(Collider other)
    {
		if (blockSamuel)
		{
			if(other.gameObject.Equals(Samuel.samuel) || other.gameObject.name.Equals("footstepPlaceholder"))
			{
				return;
			}
		}

		if(other.gameObject.GetComponent<Rigidbody>() != null)
		{
			// Only horizontal speed counts, so a body dropping straight down does not press it.
			if (new Vector3(other.gameObject.GetComponent<Rigidbody>().velocity.x, 0f, other.gameObject.GetComponent<Rigidbody>().velocity.z).magnitude < 0.3f)
			{
				return;
			}
		}

		if (!isSwitched && !other.gameObject.name.Equals("Water"))
        {
            isSwitched = true;
            buttonTran.localPosition += new Vector3(0.0f, -0.1f, 0.0f);
            StartCoroutine(PushSwitch());
        }
    }

    public override void ResetSwitch()
    {
        isSwitched = false;
        buttonTran.localPosition += new Vector3(0.0f, 0.1f, 0.0f);
    }

    IEnumerator PushSwitch()
    {
        RuntimeManager.PlayOneShot(soundClip, transform.position);

        yield return new WaitForSeconds(1.0f);
        OnSwitch();
    }
}
