/*
 * Moves the object back and forth along its local right axis in an endless coroutine loop and acts
 * on whatever it touches while extending. After startDelay, each cycle extends by maxKick, waits
 * endDelay, retracts to where it started, then waits delay. The collision callbacks read
 * isKicking, which the loop sets, so they act only during extension. Touching a BlueRamp or
 * BlueCube object stores it in lastKick; while lastKick is set, extension halts at once and the
 * loop does not restart the FMOD sound.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;
using FMOD.Studio;
using FMOD;


public class Piston : MonoBehaviour {

	public float delay = 2.0f;
	public float maxKick = 0.8f;
	public float startDelay, endDelay;
	private GameObject lastKick;
	private bool isKicking = false;

    public float hitParam;

    [EventRef]
    public string soundClip = "event:/Inked/Act 1/Piston/Piston working";
    private FMOD.Studio.EventInstance soundEvent;

    void Start () {
        soundEvent = RuntimeManager.CreateInstance(soundClip);

        RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());

        soundEvent.setParameterValue("Hit", hitParam);
        soundEvent.start();

        StartCoroutine(Kick());
    }

	IEnumerator Kick() {
		yield return new WaitForSeconds(startDelay);
		while(true) {

            if(lastKick == null) {
                soundEvent.start();
            }

			Vector3 startPos = transform.position;
			Vector3 finalPos = startPos + transform.right * maxKick;
			isKicking = true;
			float i = 0.0f;
			// i grows by 4 × deltaTime, so an unblocked extension lasts about 0.25 s of frame
			// time; Lerp clamps i above 1, so the last step lands exactly on finalPos.
			while (i < 1.0f) {
				if (lastKick != null)
					break;
				i += 4.0f * Time.deltaTime;
				transform.position = Vector3.Lerp(startPos, finalPos, i);
				yield return new WaitForFixedUpdate();
			}
			isKicking = false;
			yield return new WaitForSeconds(endDelay);
			// Retraction starts from wherever extension stopped, so a blocked kick returns from
			// its partial position; at 2 × deltaTime it takes about 0.5 s.
			finalPos = transform.position;
			i = 0.0f;
			while (i < 1.0f) {
				i += 2.0f * Time.deltaTime;
				transform.position = Vector3.Lerp(finalPos, startPos, i);
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds (delay);
		}
	}

	void OnCollisionEnter(Collision other) {
		ProcessCollision(other);
	}
	void OnCollisionStay(Collision other) {
		ProcessCollision(other);
	}
	void ProcessCollision(Collision other) {
		if (!isKicking)
			return;
		if (other.gameObject.tag.Equals ("BlueSphere")) {
			// This also runs from OnCollisionStay, so a sphere that stays in contact gains another
			// 3 units/s along the kick direction on every contact step while extending.
			other.gameObject.GetComponent<Rigidbody> ().AddForce (transform.right * 3.0f, ForceMode.VelocityChange);
		} else if (other.gameObject.tag.Equals ("BlueRamp") || other.gameObject.tag.Equals ("BlueCube")) {
			lastKick = other.gameObject;
		} else if (other.gameObject.Equals (Samuel.samuel)) {
			Samuel.SamDie (SamuelDeathType.HardKick);
		}
	}

    void OnDestroy() {
        if(soundEvent != null) {
            soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            soundEvent.release();
        }
    }

}
