/*
 * Makes a rigidbody totem turn when blown and then settle on the nearest quarter turn. OnBlow
 * pushes it with an impulse at the blower's position and sets the FMOD "End" parameter to 0.
 * Update waits until 0.1 s have passed since the last blow and the spin has nearly stopped, then
 * eases the yaw to a multiple of 90 degrees and sets "End" back to 1. The sound instance is
 * created in Start, follows the rigidbody, and is stopped and released in OnDestroy.
 */
using FMODUnity;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class BlowableTotem : MonoBehaviour, IBlowable
{
    [EventRef] public string soundClip = "event:/Inked/Act 2/Desert/Totem/Totem turning";
	public float blowForce = 100;
	public float blowForceTurbine = 10;
    FMOD.Studio.EventInstance soundEvent;
    FMOD.Studio.ParameterInstance soundParam;
	/// <summary>
	/// Written by OnBlow and read by Update, so snapping is held off while blows keep arriving.
	/// </summary>
	float lastBlowTime;

    void Start()
    {
        soundEvent = RuntimeManager.CreateInstance(soundClip);
        RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
        soundEvent.getParameter("End", out soundParam);
		soundParam.setValue(1);
        soundEvent.start();
    }

    void Update()
    {
        if (Time.time - lastBlowTime > 0.1f)
            if (GetComponent<Rigidbody>().angularVelocity.magnitude < 0.3f)
            {
				Vector3 newRotation = transform.eulerAngles;
				// Rounds yaw to the nearest multiple of 90: y = 100 gives 145 - 55 = 90, and y =
				// 140 gives 185 - 5 = 180.
				newRotation.y = transform.eulerAngles.y + 45 - ((transform.eulerAngles.y + 45) % 90);
				// Eases at 60 degrees per second instead of jumping to the snapped angle.
				transform.eulerAngles = Vector3.MoveTowards(transform.eulerAngles, newRotation, 60 * Time.deltaTime);
				soundParam.setValue(1);
            }
    }

    public void OnBlow(Vector3 blowerPos, int blowerRot)
    {
		// Blowers more than 0.5 units above or below the totem's pivot have no effect.
		if (Mathf.Abs(blowerPos.y - transform.position.y) > 0.5f)
			return;

        soundParam.setValue(0);

        Vector3 direction;
		// Rotation steps 0 to 3 pick back, left, forward and right; every other remainder falls to
		// right.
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

		if (ObjectsScript.objectsScript.IsBlowerTurbine())
		{
			GetComponent<Rigidbody>().AddForceAtPosition(blowForceTurbine * direction, blowerPos, ForceMode.Impulse);
		}
		else
		{
			GetComponent<Rigidbody>().AddForceAtPosition(blowForce * direction, blowerPos, ForceMode.Impulse);
		}

        lastBlowTime = Time.time;
    }

    void OnCollisionEnter(Collision collision)
    {
        // Collisions in the first second after a level load make no sound.
        if (Time.timeSinceLevelLoad < 1)
            return;

        InkedUtils.PlayObjectHitSound(Samuel.samuelTran, Samuel.samuelRigid, 1.0f, InkedUtils.ObjectHitSoundType.Wood);
    }

    void OnDestroy()
    {
        if (soundEvent != null)
        {
            // The instance is stopped at once and released, because it lives only as long as this
            // object.
            soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            soundEvent.release();
        }
    }
}
