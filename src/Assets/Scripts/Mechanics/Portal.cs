/*
 * Teleports Cube, Sphere, BlueSphere and Player-tagged objects that enter this trigger to the
 * paired portal's exit point and rotates their velocity to match the exit's facing. The
 * destination portal is closed for half a second after each arrival, so the object is not sent
 * straight back. Either portal can be set to deactivate one second after the player passes
 * through. Each child of glowParent pulses its alpha in its own coroutine. An FMOD event is
 * attached to the portal, and its End parameter is raised whenever the portal is inactive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using FMODUnity;

public class Portal : MonoBehaviour {
	public bool isActive = true;
	public Portal otherPortal;
	public Transform exitTransform;
	private bool isOpen = true;
    public bool deactivateOnTeleport;
    public bool deactivateOtherOnTeleport;
    public Renderer portalMR;
    public GameObject glowParent;
    private Coroutine[] glowFadeCoroutines;
    [EventRef]
    public string portalClip = "event:/Inked/General/Global objects and events/Portal/Portal";
    private FMOD.Studio.EventInstance soundEvent;

    void OnEnable() {
        // Stops the fades started by a previous enable before starting new ones, so a re-enable
        // starts fresh fades.
        if(glowFadeCoroutines != null) {
            foreach(Coroutine glow in glowFadeCoroutines) {
                if (glow != null)
                    StopCoroutine(glow);
            }
        }
        if (glowParent != null) {
            // One fade coroutine is started per child of glowParent, and each child needs a
            // Renderer.
            glowFadeCoroutines = new Coroutine[glowParent.transform.childCount];
            for (int i = 0; i < glowParent.transform.childCount; i++) {
                glowFadeCoroutines[i] = StartCoroutine(GlowFade(glowParent.transform.GetChild(i).GetComponent<Renderer>()));
            }
        }
    }

    void Start() {
        soundEvent = RuntimeManager.CreateInstance(portalClip);

        // If the portal has no Rigidbody of its own, the sound is attached using Samuel's
        // rigidbody.
        if (GetComponent<Rigidbody>() != null) {
            RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
        } else {
            RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, Samuel.samuelRigid);
        }

        soundEvent.start();

        if (isActive) {
            portalMR.enabled = true;
            InkedUtils.DissolveImmediate(portalMR.gameObject, 0f);
        } else {
            InkedUtils.DissolveImmediate(portalMR.gameObject, 1f);
            portalMR.enabled = false;
            if(soundEvent != null) {
                soundEvent.setParameterValue("End", 1f);
            }

        }
    }

	void OnTriggerEnter(Collider collision) {
		// Trigger colliders on Samuel's object are ignored, so only his non-trigger collider
		// teleports him.
		if (collision.gameObject.Equals(Samuel.samuel) && collision.isTrigger)
			return;
		if (isActive && isOpen) {
			if (collision.gameObject.tag.Equals ("Cube") || collision.gameObject.tag.Equals("Sphere") 
                || collision.gameObject.tag.Equals("BlueSphere") || collision.gameObject.tag.Equals("Player")) {
				collision.gameObject.transform.position = otherPortal.exitTransform.position;
                if (collision.gameObject.tag.Equals("Sphere") || collision.gameObject.tag.Equals("BlueSphere")) {
                    collision.gameObject.transform.position += new Vector3(0f, .5f, 0f);
                }
				// This closes the destination portal, not this one, for 0.5 s.
				StartCoroutine (otherPortal.TempClose ());
                if (deactivateOtherOnTeleport && collision.gameObject.tag.Equals("Player"))
                    StartCoroutine(otherPortal.DeactivateDelay());
                if (deactivateOnTeleport && collision.gameObject.tag.Equals("Player")) {
                    StartCoroutine(DeactivateDelay());
                }
				// The yaw difference plus 180 turns motion into this portal into motion out of the
				// other; e.g. this portal at 0° and the other at 90° give 270°, which turns
				// velocity (0,0,1) into (-1,0,0).
				float angleChange = (otherPortal.gameObject.transform.eulerAngles.y - gameObject.transform.eulerAngles.y + 180);
				// Every accepted object needs a Rigidbody here.
				collision.gameObject.GetComponent<Rigidbody> ().velocity = Quaternion.Euler (0f, angleChange, 0f) * collision.gameObject.GetComponent<Rigidbody> ().velocity;
				collision.gameObject.GetComponent<Rigidbody> ().angularVelocity = Quaternion.Euler (0f, angleChange, 0f) * collision.gameObject.GetComponent<Rigidbody> ().angularVelocity;

                if (collision.gameObject.Equals(Samuel.samuel)) {
                    Samuel.samuelController.CanControl(false);
                    // Samuel is steered to a point 1.5 units in front of the exit.
                    Samuel.samuelController.MoveToPosition(otherPortal.exitTransform.position + otherPortal.exitTransform.forward.normalized * 1.5f, true);
                }
                // The integer Random.Range excludes 2, so a teleported cube is destroyed half the
                // time.
                if (collision.gameObject.tag.Equals("Cube") && Random.Range(0,2) == 0) {
					Destroy (collision.gameObject);
				}
			}
		}
	}

    private IEnumerator GlowFade(Renderer renderer) {
        // Alpha changes by 0.3 to 0.6 per second; e.g. 0.5 gives a 2 s fade each way. While the
        // portal is inactive the rise is skipped, so the glow stays near zero.
        float speedParam = Random.Range(.3f, .6f);
        Color c = renderer.material.color;
        float param = c.a;
        while (true) {
            while (param > 0f) {
                param -= speedParam * Time.deltaTime;
                c.a = param;
                renderer.material.color = c;
                yield return null;
            }
            while (param < 1f && isActive) {
                param += speedParam * Time.deltaTime;
                c.a = param;
                renderer.material.color = c;
                yield return null;
            }
            yield return null;
        }
    }

	public IEnumerator TempClose() {
		isOpen = false;
		yield return new WaitForSeconds (.5f);
		isOpen = true;
	}
    
    public void Activate() {
        isActive = true;
        portalMR.enabled = true;
        StartCoroutine(InkedUtils.Dissolve(portalMR.gameObject, 0.0f, 1.0f));
    }

    public IEnumerator DeactivateDelay() {
        // Deactivation begins 1 s after the teleport, and the renderer is hidden only after the
        // dissolve coroutine completes.
        yield return new WaitForSeconds(1f);
        isActive = false;
        if (soundEvent != null) {
            soundEvent.setParameterValue("End", 1f);
        }
        yield return StartCoroutine(InkedUtils.Dissolve(portalMR.gameObject, 1f, 1.0f));
        portalMR.enabled = false;
    }

    void OnDestroy() {
        if (soundEvent != null) {
            soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            soundEvent.release();
        }
    }
}
