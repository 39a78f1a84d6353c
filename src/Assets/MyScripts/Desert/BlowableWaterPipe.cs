/*
 * Plays a wind-turbine sound whose FMOD "RPM" parameter follows the pipe's spin each frame. OnBlow
 * pushes the pipe with a fixed impulse at the blower's position. It has no height check and no
 * turbine variant.
 */
using FMODUnity;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class BlowableWaterPipe : MonoBehaviour, IBlowable
{
    [EventRef] public string soundClip = "event:/Inked/Act 2/Desert/Totem/Totem turning wind";
	public float blowForce = 100;
    FMOD.Studio.EventInstance soundEvent;

    void Start()
    {
        soundEvent = RuntimeManager.CreateInstance(soundClip);
        RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
        soundEvent.setParameterValue("RPM", 0);
        soundEvent.start();
    }

    void Update()
    {
		float rpm = GetComponent<Rigidbody>().angularVelocity.magnitude;
        // Scales angular speed by 1.5 and caps it at 10: 4 rad/s gives 6, and 8 rad/s gives 12,
        // which is capped to 10.
        rpm = Mathf.Clamp(1.5f * rpm, 0, 10);
        soundEvent.setParameterValue("RPM", rpm);
    }

    public void OnBlow(Vector3 blowerPos, int blowerRot)
    {
        Vector3 direction;
		if (blowerRot % 4 == 0)
		{
			direction = Vector3.back;
		}
		else if (blowerRot % 4 == 1)
		{
			direction = Vector3.left;
		}
		else if (blowerRot % 4 == 2)
		{
			direction = Vector3.forward;
		}
		else
		{
			direction = Vector3.right;
		}

		GetComponent<Rigidbody>().AddForceAtPosition(blowForce * direction, blowerPos, ForceMode.Impulse);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (Time.timeSinceLevelLoad < 1)
            return;
    }
}
