/*
 * Picks one of three endings when the player makes the final choice, plays it as a timed sequence
 * of coroutines, then loads the first scene in LoadLevelInBackground.inkedSceneNames with a
 * credits code. BeginEnding chooses BestEnding, GoodEnding or BadEnding from two flags held by
 * other components. Every ending starts with CreateTexts, which walks Samuel here, sends two ink
 * projectiles and reveals two text materials by lowering their "_Level" from 1 to 0. The good and
 * best endings share CommonEnding, while the bad ending starts several independently timed helper
 * coroutines at once. InkedUIMenu.turnOnCredits is set to 3, 2 or 1 before the scene load,
 * depending on the ending.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// This is the class for handling the end of the game (i.e. which ending to start etc)
/// And the logic of all endings are placed here as well.
/// </summary>
public class FinalFightEnd : MonoBehaviour {
	// What decides which ending is played
	public SecretReveal secretReveal;
	public FinalFightPenhens finalFightPenhens;

	// AUDIOS!!!
	public AudioClip finalChoice;
	public Subtitle finalChoiceSubtitle;
	public Subtitle goodEndingSubtitle;
	public Subtitle bestEndingSubtitle;

	// So people who just want to climb quickly cannot end the game
	public GameObject endFloorCollider;

	[Header("Bad ending")]
	// To create text
	public GameObject badEndingParent;
	public GameObject badEndingCutscene;
	public GameObject badEndingText1;
	public GameObject badEndingText2;
	public Transform badEndingSamuelTransform;

	// Final cutscene
	public GameObject inkChargePrefab;
	public Renderer firstBlackChargeRenderer;
	public GameObject realWindEffectPrefab;
	public GameObject scalpel;
	public Transform textCameraTarget;
	public Transform endCameraTarget;
	public Transform badEndingRedCharge1;
	public Transform badEndingRedCharge2;
	public StudioEventEmitter badEndingAudio;

	[Header("Good ending")]
	public GameObject goodEndingCutscene;
	public Transform boodEndingSamuelTransform;
	public GameObject goodEndingText;
	public AudioClip goodEndingClip;
	public AnimationCurve blurAnimationCurve;

	[Header("Best ending")]
	public GameObject bestEndingCutscene;
	public AudioClip bestEndingClip;
	public StudioEventEmitter bestEndingAudio;

	#region Bad and good endings

	/// <summary>
	/// Hides all three cutscene objects and sets "_Level" to 1 on the three text materials, so
	/// every later reveal from 1 to 0 begins at a known value.
	/// </summary>
	private void Start() {
		badEndingCutscene.SetActive(false);
		goodEndingCutscene.SetActive(false);
		bestEndingCutscene.SetActive(false);

		badEndingText1.GetComponent<Renderer>().material.SetFloat("_Level", 1f);
		badEndingText2.GetComponent<Renderer>().material.SetFloat("_Level", 1f);
		goodEndingText.GetComponent<Renderer>().material.SetFloat("_Level", 1f);
	}

	// The function called by the player interaction itself, to start the matching ending
	public void BeginEnding() {
		// Turned on here and never turned off in this class, so it stays active for the rest of
		// the scene.
		endFloorCollider.SetActive(true);
		// The whistle check comes first, so the best ending wins when both flags are true. The bad
		// ending plays only when neither flag is set.
		if(finalFightPenhens.IsWhistled()) {
			StartCoroutine(BestEnding());
		}
		else if (secretReveal.IsCollected()) {
			StartCoroutine(GoodEnding());
		}
		else {
			StartCoroutine(BadEnding());
		}

		// Runs for every ending. StartCoroutine has already run the chosen ending up to its first
		// yield, so this line and its subtitle play alongside that ending.
		CameraFollow.mainCamera.GetComponent<AudioSource>().PlayOneShot(finalChoice, 1f);
		finalChoiceSubtitle.Show();
	}

	// The logic for the bad ending
	private IEnumerator BadEnding() {
		// Create text
		yield return StartCoroutine(CreateTexts());

		// After the texts are written, the player gets movement back but cannot draw. The loop
		// below has no time limit and ends only once Samuel is 4 units from where he stood.
		Samuel.samuelController.CanControl(true);
		InkedUI.ToggleCutsceneFade(false);

		Samuel.samuelController.CanDraw(false);
		Vector3 startSamuelPosition = Samuel.samuelTran.position;

		// Move Samuel away from text
		while(Vector3.Distance(Samuel.samuelTran.position, startSamuelPosition) < 4f) {
			yield return null;
		}

		Samuel.samuelController.CanControl(false);
		InkedUI.ToggleCutsceneFade(true);

		// Drawn objects are cleared and drawing is turned back on while control stays off, ready
		// for the scripted charges that follow.
		DrawnObjects.DeleteAllObjects();
		Samuel.samuelController.CanDraw(true);
		badEndingAudio.Play();

		// Turn Samuel towards the cutscene direction
		Quaternion startSamuelRotation = Samuel.samuelTran.rotation;
		for(float i=0;i<1;i+=4f*Time.deltaTime) {
			Samuel.samuelTran.rotation = Quaternion.Lerp(startSamuelRotation, badEndingSamuelTransform.rotation, i);
			yield return null;
		}

		// The cutscene is placed at Samuel and he is hidden. The four helpers start at once, and
		// their waits count from here: black fade at 3 s, charge pickup at 6.3 s, tornado at 7.7
		// s, arm removal at 10.5 s.
		badEndingCutscene.SetActive(true);
		badEndingCutscene.transform.position = Samuel.samuelTran.position;
		badEndingCutscene.GetComponent<Animator>().SetTrigger("StartBadEnding");
		Samuel.SetSamuelVisible(false);
		StartCoroutine(FadeOutBlack());
		StartCoroutine(PickUpBlackCharge());
		StartCoroutine(CreateTornado());
		StartCoroutine(RemoveArms());

		// After 7.5 s the head bob runs to completion, so the tornado and the arm removal happen
		// while it plays or after it.
		yield return new WaitForSeconds(7.5f);

		yield return StartCoroutine(CreatorSickness.creatorSickness.HeadBobIE());

		Samuel.samuelController.CanControl(false);

		CreatorArms.Sickness();

		yield return new WaitForSeconds(0.5f);

		EyeBlink.CloseEyes(2f);

		// A step of 0.3 × deltaTime lasts about 3.3 s. Each red charge grows by 3 units per second
		// on every axis, so each ends roughly 10 units larger than it started.
		for(float i=0;i<1;i+=0.3f*Time.deltaTime) {
			badEndingRedCharge1.localScale += 3f * Time.deltaTime * Vector3.one;
			badEndingRedCharge2.localScale += 3f * Time.deltaTime * Vector3.one;
			yield return null;
		}

		// Go back to the title screen
		InkedUIMenu.turnOnCredits = 3;
		// The value 3 marks the bad ending, while the good and best endings use 2 and 1.
		SceneManager.LoadScene(LoadLevelInBackground.inkedSceneNames[0]);
	}

	// Create text for the bad and good endings
	private IEnumerator CreateTexts() {
		// Samuel walks to this component's position. badEndingParent then moves under him
		// horizontally but keeps its own height.
		yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(transform.position, 1f));
		Vector3 newPosition = Samuel.samuelTran.position;
		newPosition.y = badEndingParent.transform.position.y;
		badEndingParent.transform.position = newPosition;

		CameraFollow.cameraFollow.SetTarget(textCameraTarget);
		CameraFollow.cameraFollow.distance = 3f;

		CreatorArms.LeftArmWrite();
		yield return new WaitForSeconds(0.8f);

		Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;
		// Each ink projectile aims at a point offset by (-2, 0, -2) from its text.
		Vector3 ink1EndPosition = badEndingText1.transform.position + new Vector3(-2f, 0, -2f);
		Vector3 ink2EndPosition = badEndingText2.transform.position + new Vector3(-2f, 0, -2f);

		// The ray goes from the pen in the direction opposite CameraFollow.TowardsCamera. If it
		// hits something, both projectiles start at the hit point instead of at the pen.
		Vector3 raycastDirection = -CameraFollow.TowardsCamera(inkStartPosition);
		RaycastHit hit;
		// Cast a ray from the pen, so the ink comes out at a wall(s)
		if(Physics.Raycast(inkStartPosition, raycastDirection, out hit)) {
			inkStartPosition = hit.point;
		}

		GameObject projectile1 = Instantiate(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
		ObjectCreationProjectile objectCreationProjectiles1 =  projectile1.GetComponent<ObjectCreationProjectile>();
		objectCreationProjectiles1.Setup(inkStartPosition, ink1EndPosition, 0, false, 3);
		GameObject projectile2 = Instantiate(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
		ObjectCreationProjectile objectCreationProjectiles2 = projectile2.GetComponent<ObjectCreationProjectile>();
		objectCreationProjectiles2.Setup(inkStartPosition, ink2EndPosition, 0, false, 3);

		// Write the texts!
		Renderer myRenderer1 = badEndingText1.GetComponent<Renderer>();
		Renderer myRenderer2 = badEndingText2.GetComponent<Renderer>();
		Material myMat1 = myRenderer1.material;
		Material myMat2 = myRenderer2.material;

		// A step of deltaTime / 3 makes the reveal last about 3 s. The loop stops before i reaches
		// 1, so the explicit 0 below completes it.
		for(float i=0;i<1;i+=Time.deltaTime/3f) {
			myMat1.SetFloat("_Level", 1f-i);
			myMat2.SetFloat("_Level", 1f-i);
			yield return null;
		}

		myMat1.SetFloat("_Level", 0f);
		myMat2.SetFloat("_Level", 0f);
	}

	// Fades out the first black charge
	private IEnumerator FadeOutBlack() {
		yield return new WaitForSeconds(3f);
		// After a 3 s delay, the alpha drops from 1 at 0.4 per second, taking about 2.5 s, and is
		// then set exactly to 0.
		Color c = firstBlackChargeRenderer.material.color;
		for(float i=0;i<1;i+=0.4f*Time.deltaTime) {
			c.a = 1f-i;
			firstBlackChargeRenderer.material.color = c;
			yield return null;
		}

		c.a = 0f;
		firstBlackChargeRenderer.material.color = c;
	}

	// Samuel picks up a realizing charge
	private IEnumerator PickUpBlackCharge() {
		yield return new WaitForSeconds(6.3f);
		// Charge type 3 is added only when ChargesMax(3) returns 0. A type 3 projectile is then
		// sent from this object and the count is increased.
		if(ObjectsScript.objectsScript.ChargesMax(3) == 0) ObjectsScript.objectsScript.AddCharge(3);
		ObjectCreationProjectile.CreateProjectile(3, transform.position, false, 0f);
		ObjectsScript.objectsScript.ChargePlus(3);
	}

	// Create a wind that blows the scalpel away towards the camera
	private IEnumerator CreateTornado() {
		yield return new WaitForSeconds(7.7f);
		// Pending additions are cancelled, then one wind and one realizing charge are spent. Each
		// is paired with a projectile aimed at the scalpel.
		ObjectsScript.objectsScript.CancelAdding();
		ObjectsScript.objectsScript.ChargeMinus(1); // Wind
		ObjectCreationProjectile.CreateProjectile(1, scalpel.transform.position, true, 0f);
		ObjectsScript.objectsScript.ChargeMinus(3); // Realizing charge
		ObjectCreationProjectile.CreateProjectile(3, scalpel.transform.position, true, 0f);

		yield return new WaitForSeconds(0.3f);
		GameObject realWindEffect = Instantiate(realWindEffectPrefab);
		realWindEffect.transform.position = scalpel.transform.position;
		// The effect is destroyed after 2 s. The loop below carries it from the cutscene to the
		// scalpel in about 0.5 s, at a step of 2 × deltaTime.
		Destroy(realWindEffect, 2f);

		for(float i=0;i<1;i+=2f*Time.deltaTime) {
			realWindEffect.transform.position = Vector3.Lerp(badEndingCutscene.transform.position, scalpel.transform.position, i);
			yield return null;
		}

		Vector3 startScalpelPos = scalpel.transform.position;
		// The scalpel's end point is the camera position plus five times
		// CameraFollow.TowardsCamera at the scalpel. The move and the rotation below each take
		// about 1 s.
		Vector3 endScalpelPos = CameraFollow.mainCamera.transform.position + 5 * CameraFollow.TowardsCamera(scalpel.transform.position);
		Quaternion startScalpelRot = scalpel.transform.rotation;
		Quaternion endScalpelRot = Quaternion.Euler(310f, 10f, 40f);

		for(float i=0;i<1;i+=Time.deltaTime) {
			scalpel.transform.position = Vector3.Lerp(startScalpelPos, endScalpelPos, i);
			scalpel.transform.rotation = Quaternion.Lerp(startScalpelRot, endScalpelRot, i);
			yield return null;
		}

		// Sets both the position and the rotation to their exact end values, since the loop exits
		// before reaching 1.
		scalpel.transform.position = Vector3.Lerp(startScalpelPos, endScalpelPos, 1f);
		scalpel.transform.rotation = Quaternion.Lerp(startScalpelRot, endScalpelRot, 1f);
	}

	// The Creator's hands die and Samuel is shown again.
	private IEnumerator RemoveArms() {
		// At 9.5 s the camera switches to endCameraTarget. One second later the cutscene is turned
		// off, the hands die and Samuel is shown again.
		yield return new WaitForSeconds(9.5f);
		CameraFollow.cameraFollow.SetTarget(endCameraTarget);
		yield return new WaitForSeconds(1f);
		badEndingCutscene.SetActive(false);
		CreatorArms.HandDeath(false);
		Samuel.SetSamuelVisible(true);
	}

	// The good and the best endings share this beginning, both create the texts like the bad ending.
	private IEnumerator CommonEnding() {
		yield return StartCoroutine(CreateTexts());
		yield return new WaitForSeconds(5f);
		// Samuel steps by (0.5, 0, -0.5) after a 5 s pause that follows the text reveal.
		yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(Samuel.samuelTran.position + new Vector3(.5f, 0f, -.5f), 1f));
		yield return new WaitForSeconds(1f);

		// Samuel creates an object
		Samuel.samuel.GetComponent<Animator>().SetBool("IsPrepared", true);
		Samuel.CreateObject();

		yield return new WaitForSeconds(0.5f);
		Samuel.samuel.GetComponent<Animator>().SetBool("IsPrepared", false);

		// One charge of type 0 is spent and its projectile is aimed at the good-ending text, which
		// is revealed over about 3 s.
		ObjectsScript.objectsScript.ChargeMinus(0);
		ObjectCreationProjectile.CreateProjectile(0, goodEndingText.transform.position, true, 0f);

		yield return new WaitForSeconds(0.5f);

		Renderer myRenderer = goodEndingText.GetComponent<Renderer>();
		Material myMat = myRenderer.material;
		for(float i=0;i<1;i+=Time.deltaTime/3f) {
			myMat.SetFloat("_Level", 1f-i);
			yield return null;
		}

		myMat.SetFloat("_Level", 0f);
		CreatorArms.HandDeath(false);
		Samuel.samuelController.ForceWalk(true);
		// Walking is forced only for this move, to a point offset by (-2, 0, 2) from the
		// good-ending text.
		yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(goodEndingText.transform.position + new Vector3(-2f, 0f ,2f), 1f));
		Samuel.samuelController.ForceWalk(false);

		Quaternion startSamuelRotation = Samuel.samuelTran.rotation;

		for(float i=0;i<1;i+=4f*Time.deltaTime) {
			Samuel.samuelTran.rotation = Quaternion.Lerp(startSamuelRotation, boodEndingSamuelTransform.rotation, i);
			yield return null;
		}
		CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
		goodEndingCutscene.SetActive(true);
		goodEndingCutscene.transform.position = Samuel.samuelTran.position;
		goodEndingCutscene.GetComponent<Animator>().SetTrigger("StartGoodEnding");
		Samuel.SetSamuelVisible(false);

		// Plays on this object's AudioSource, not on the camera's source used in BeginEnding.
		GetComponent<AudioSource>().PlayOneShot(goodEndingClip);
		goodEndingSubtitle.Show();

		yield return new WaitForSeconds(7f);
		CreatorArms.Sickness();
		// Over about 7 s, the depth-of-field aperture follows blurAnimationCurve, sampled from 0
		// towards 1. An 11 s hold follows before CommonEnding returns.
		for(float i=0;i<1;i+=Time.deltaTime/7f) {
			CreatorSickness.creatorSickness.depthOfFieldScript.aperture = blurAnimationCurve.Evaluate(i);
			yield return null;
		}
		yield return new WaitForSeconds(11f);
	}

	// The logic for the good ending
	private IEnumerator GoodEnding() {
		// After the shared part, the eyes close, and the scene loads 4 s later with credits code
		// 2.
		yield return StartCoroutine(CommonEnding());
		EyeBlink.CloseEyes(3f);
		yield return new WaitForSeconds(4f);
		// Go back to title screen
		InkedUIMenu.turnOnCredits = 2;
		SceneManager.LoadScene(LoadLevelInBackground.inkedSceneNames[0]);
	}

	#endregion

	#region Best ending

	// Same as the good ending at the start, then the best ending cutscene follows
	private IEnumerator BestEnding() {
		yield return StartCoroutine(CommonEnding());
		// Timeline after CommonEnding: the clip plays at 3 s and the best cutscene starts at 8 s.
		// The good cutscene is turned off so only the best one remains, the camera size becomes 10
		// after 28 s, and 20 s later the eyes close before loading with code 1.
		yield return new WaitForSeconds(3f);
		GetComponent<AudioSource>().PlayOneShot(bestEndingClip);
		bestEndingSubtitle.Show();

		yield return new WaitForSeconds(5f);
		CreatorArms.MapConjure();
		CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);

		bestEndingCutscene.SetActive(true);
		bestEndingCutscene.transform.position = Samuel.samuelTran.position;
		bestEndingCutscene.GetComponent<Animator>().SetTrigger("StartBestEnding");
		bestEndingAudio.Play();
		Samuel.SetSamuelVisible(false);
		goodEndingCutscene.SetActive(false);

		yield return new WaitForSeconds(28f);
		CameraFollow.cameraFollow.SetCameraSize(10f);
		yield return new WaitForSeconds(20f);
		EyeBlink.CloseEyes(3f);
		yield return new WaitForSeconds(4f);

		// Back to title screen
		InkedUIMenu.turnOnCredits = 1;
		SceneManager.LoadScene(LoadLevelInBackground.inkedSceneNames[0]);
	}

	#endregion
}
