/*
 * Scripts the timed sequence that carries Sam from the 3D table into the 2D corkboard section,
 * started through StartTransition. PlayTransition runs it step by step: table smash and camera
 * shake, quake and fall, a voiceline, the creator's stab with an ink projectile into a fading-in
 * vortex, then pulling Sam into the vortex while RotateSamuel spins him. After that it hands over
 * to twoDSection, shows and hides the paper-world and real-world hands around the grab and pin
 * animations, and restores the camera values it changed. The waits add up to roughly 37 seconds.
 * Checkpoint restarting stays off for the whole run.
 */
using UnityEngine;
using System.Collections;

// Creator action upon Sam's entrance to the cork board arena. 
// Handles the transition animations and changes the POV.
public class CreatorFightCorkboardTransition: MonoBehaviour
{
	public TwoDSection twoDSection;

	public Transform vortexTransform;
	public Transform cameraVortexTarget;
	public Renderer vortexRenderer;
	public Transform vortexPaperRealworld;
	public Animator grabAnimator;
	public Animator pinnAnimator;

	public Renderer[] handsPaperworld;
	public Renderer[] handsRealworld;
	public Renderer realworldPaper;

	public SicknessEvent voiceline;

	public FMODUnity.StudioEventEmitter eventEmitter;
	public FMODUnity.StudioEventEmitter vortexEventEmitter;
	public FMODUnity.StudioEventEmitter ambientEventEmitter;

	[FMODUnity.EventRef] public string soundClip = "event:/Inked/Act 2/Swamp/Water/Thunder";

	void Start()
	{
		// The vortex starts at zero alpha and is faded in later. The hands and the real-world
		// paper stay hidden until their parts of the sequence.
		var color = vortexRenderer.material.color;
		color.a = 0f;
		vortexRenderer.material.color = color;

		foreach (var hand in handsPaperworld)
		{
			hand.enabled = false;
		}

		foreach (var hand in handsRealworld)
		{
			hand.enabled = false;
		}

		realworldPaper.gameObject.SetActive(false);
	}

	public void StartTransition()
	{
		StartCoroutine(PlayTransition());
	}

	private IEnumerator PlayTransition()
	{
		InkedUI.SetCanRestartCheckpoint(false);
		CreatorArms.SmashTable();
		FMODUnity.RuntimeManager.PlayOneShot(soundClip, transform.position);
		CameraFollow.cameraFollow.BigShake(2f, 0.5f);
		// Control and drawing are switched off again on each frame, so anything turning them back
		// on during this second is overridden.
		for (float timer = 0f; timer < 1f; timer += Time.deltaTime)
		{
			Samuel.samuelController.CanControl(false);
			Samuel.samuelController.CanDraw(false);
			yield return null;
		}

		Samuel.ToggleQuakeAndFall(true);

		for (float timer = 0f; timer < 2f; timer += Time.deltaTime)
		{
			Samuel.samuelController.CanControl(false);
			Samuel.samuelController.CanDraw(false);
			yield return null;
		}
		voiceline.OnSwitch(null);

		yield return new WaitForSeconds(9f);

		CreatorArms.Stab();

		yield return new WaitForSeconds(0.6f);

		Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;
		Vector3 inkEndPosition = vortexTransform.position;
		// Correct ink start position for some nice visual
		Vector3 raycastDirection = -CameraFollow.TowardsCamera(inkStartPosition);
		RaycastHit hit;
		if (Physics.Raycast(inkStartPosition, raycastDirection, out hit))
		{
			inkStartPosition = hit.point;
		}

		GameObject projectile = Instantiate(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
		// The projectile flies from the corrected pen point to the vortex.
		projectile.GetComponent<ObjectCreationProjectile>().Setup(inkStartPosition, inkEndPosition, 0f, false, 0);

		var vortexColor = vortexRenderer.material.color;
		// Alpha follows the timer from 0 to just under 1 over about a second.
		for (float timer = 0f; timer < 1f; timer += Time.deltaTime)
		{
			vortexColor.a = timer;
			vortexRenderer.material.color = vortexColor;
			yield return null;
		}
		vortexEventEmitter.Play();

		// The old follow distance is kept so it can be restored once Sam has left the vortex.
		float oldCameraDistance = CameraFollow.cameraFollow.distance;
		CameraFollow.cameraFollow.distance = 0f;
		CameraFollow.cameraFollow.SetTarget(cameraVortexTarget);

		// Sam is made kinematic and parented to the vortex so physics does not fight the position
		// lerp below and he moves with the vortex.
		Samuel.samuelRigid.isKinematic = true;
		Samuel.samuelTran.parent = vortexTransform;

		// A copy of the hat is left in the world at the same pose while Sam's own hat is hidden.
		GameObject newHat = Instantiate(Samuel.hat);
		newHat.transform.position = Samuel.hat.transform.position;
		newHat.transform.rotation = Samuel.hat.transform.rotation;
		newHat.SetActive(true);
		Samuel.hat.SetActive(false);

		Samuel.ToggleProjector(false);

		float smoothParam = 0f;
		Vector3 samStartPos = Samuel.samuelTran.position;
		// Dividing by 3 makes the pull last about three seconds. The curve shapes the move toward
		// a point 0.3 units above the vortex centre.
		for (float timer = 0f; timer < 1f; timer += Time.deltaTime / 3f)
		{
			smoothParam = InkedCurves.inkedCurves.fadeInSmoothSharp.Evaluate(timer);
			Samuel.samuelTran.position = Vector3.Lerp(samStartPos, vortexTransform.position + 0.3f * Vector3.up, smoothParam);
			yield return null;
		}

		eventEmitter.SetParameter("Fade out", 1f);
		// RotateSamuel runs alongside the rest of the sequence, spinning Sam at 360 degrees per
		// second for four seconds, about four turns.
		StartCoroutine(RotateSamuel());

		grabAnimator.SetTrigger("Transition2D_Grab");
		foreach (var hand in handsPaperworld)
		{
			hand.enabled = true;
		}

		yield return new WaitForSeconds(2f);

		vortexEventEmitter.SetParameter("RPM", 0f);

		yield return new WaitForSeconds(2f);
		vortexEventEmitter.Stop();
		ambientEventEmitter.Play();

		// Sam is unparented before his position, rotation and velocity are reset to the camera
		// target.
		Samuel.samuelTran.parent = null;

		CameraFollow.cameraFollow.distance = oldCameraDistance;
		CameraFollow.cameraFollow.ResetCameraSize();
		Samuel.ToggleQuakeAndFall(false);
		Samuel.samuelTran.position = cameraVortexTarget.position;
		Samuel.samuelTran.rotation = Quaternion.identity;
		Samuel.samuelRigid.velocity = Vector3.zero;
		Samuel.SetSamuelVisible(false);

		yield return new WaitForSeconds(1f);

		twoDSection.StartTwoD();

		float oldParam = CorkboardCameraFollow.corkboardCameraFollow.followDistanceParam;
		// The corkboard camera follow parameter is raised to 2.2 for the grab and pin animations
		// and set back to its old value at the end.
		CorkboardCameraFollow.corkboardCameraFollow.followDistanceParam = 2.2f;

		yield return new WaitForSeconds(2f);

		foreach (var hand in handsPaperworld)
		{
			hand.enabled = false;
		}
		Samuel.SetSamuelVisible(true);

		yield return new WaitForSeconds(7f);

		foreach (var hand in handsRealworld)
		{
			hand.enabled = true;
		}
		realworldPaper.gameObject.SetActive(true);

		pinnAnimator.SetTrigger("Transition2D_Pinn");

		yield return new WaitForSeconds(7f);

		CorkboardCameraFollow.corkboardCameraFollow.followDistanceParam = oldParam;

		foreach (var hand in handsRealworld)
		{
			hand.enabled = false;
		}
		InkedUI.SetCanRestartCheckpoint(true);
	}

	private IEnumerator RotateSamuel()
	{
		float duration = 4f;
		for(float i = 0; i < duration; i += Time.deltaTime)
		{
			Samuel.samuelTran.Rotate(0, 360 * Time.deltaTime, 0);
			yield return null;
		}
	}
}
