/*
 * Drives the corkboard section, where several cameras render views into render textures shown on
 * paper objects. StartTwoD runs the full entry cutscene, and reaching the chapter-skip box while
 * still in 3D runs a shorter entry. Both set isIn2d. From then on, Update keeps on only the
 * cameras whose render box holds Samuel, and points the corkboard follow camera at the paper whose
 * follow box holds him. A disabled camera leaves its texture at the last frame it drew, so focus
 * and resume events briefly redraw every texture.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;

public class TwoDSection : MonoBehaviour {

    [System.Serializable]
    public struct CorkboardLocation {
        public Camera camera;
        public Vector3 cameraRenderArea;
        public Vector3 cameraFollowArea;
        public RenderTexture renderTexture;
        public GameObject paper;
    }

    public Vector3 samStartPosition;
    public CorkboardLocation[] corkboardLocations;

    [Header("Chapter skip")]
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;

    private bool isIn2d;
    private Bounds[] cameraRenderBounds;
    private Bounds[] cameraFollowBounds;

    private Bounds chapterSkipBounds;
    private bool achievementUnlocked;

	void Start() {
	    // Boxes use the camera positions read here, so moving a camera later does not move its
	    // boxes.
	    cameraRenderBounds = new Bounds[corkboardLocations.Length];
	    cameraFollowBounds = new Bounds[corkboardLocations.Length];
        for (int i = 0; i < corkboardLocations.Length; i++) {
            cameraRenderBounds[i] = new Bounds(corkboardLocations[i].camera.transform.position, corkboardLocations[i].cameraRenderArea);
            cameraFollowBounds[i] = new Bounds(corkboardLocations[i].camera.transform.position, corkboardLocations[i].cameraFollowArea);
        }

        chapterSkipBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
	}
	
	// Update is called once per frame
	void Update() {

        if (isIn2d) {
            for (int i = 0; i < corkboardLocations.Length; i++) {

                // A camera outside its render box is turned off one frame later, through
                // DisableCameraDelay, rather than at once.
                if (cameraRenderBounds[i].Contains(Samuel.samuelTran.position)) {
                    corkboardLocations[i].camera.targetTexture = corkboardLocations[i].renderTexture;
                    corkboardLocations[i].camera.enabled = true;
                }
                else {
                    StartCoroutine(DisableCameraDelay(i));
                }

                // When follow boxes overlap, the highest index holding Samuel wins, because each
                // later call replaces the target.
                if (cameraFollowBounds[i].Contains(Samuel.samuelTran.position)) {
                    CorkboardCameraFollow.SetTargetTransform(corkboardLocations[i].paper.transform);
                }

            }
        }


        // Entering the skip box before the 2D section has started jumps straight in without the
        // cutscene. Setting isIn2d first stops this from firing again.
        if (!isIn2d && chapterSkipBounds.Contains(Samuel.samuelTran.position)) {
            isIn2d = true;
            StartCoroutine(SkipTo2D());
        }

        // This is checked separately from isIn2d. The achievement is queued the first time Samuel
        // stands in the skip box, even if StartTwoD already moved him into the 2D section, and it
        // unlocks four seconds later.
        if (!achievementUnlocked && chapterSkipBounds.Contains(Samuel.samuelTran.position)) {
            achievementUnlocked = true;
            StartCoroutine(ShowAchievement());
        }


    }

    IEnumerator ShowAchievement() {

        yield return new WaitForSeconds(4f);
        SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_PROGRESSION_11);

    }


    IEnumerator DisableCameraDelay(int i) {
        yield return null;
        corkboardLocations[i].camera.targetTexture = null;
        corkboardLocations[i].camera.enabled = false;
    }

    public void StartTwoD() {
        StartCoroutine(StartTwoDSection());
    }

    void OnApplicationFocus(bool hasFocus) {
        if (hasFocus) {
            StartCoroutine(RedrawImages());
        }
    }

    void OnApplicationPause(bool pauseStatus) {
        if (!pauseStatus) {
            StartCoroutine(RedrawImages());
        }
    }

    /// <summary>
    /// Turns every camera on for two frames so each texture gets new frames, then turns them all
    /// off. On the next frame, Update re-enables the camera whose render box holds Samuel.
    /// </summary>
    IEnumerator RedrawImages() {

        for (int i = 0; i < corkboardLocations.Length; i++) {
            corkboardLocations[i].camera.targetTexture = corkboardLocations[i].renderTexture;
            corkboardLocations[i].camera.enabled = true;
        }

        yield return null;
        yield return null;

        for (int i = 0; i < corkboardLocations.Length; i++) {
            corkboardLocations[i].camera.targetTexture = null;
            corkboardLocations[i].camera.enabled = false;
        }


    }

    IEnumerator StartTwoDSection() {
        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);

        StartCoroutine(InkedRealworld.SwitchToCamera(InkedRealworld.ApartmentCameraType.CorkBoard, 5f));

        // Each camera draws a single frame into its texture and is turned off again, so every
        // paper shows an image before play starts. With N cameras this takes N frames.
        for (int i = 0; i < corkboardLocations.Length; i++) {
            corkboardLocations[i].camera.targetTexture = corkboardLocations[i].renderTexture;
            corkboardLocations[i].camera.enabled = true;

            yield return null;

            corkboardLocations[i].camera.targetTexture = null;
            corkboardLocations[i].camera.enabled = false;
        }

        yield return new WaitForSeconds(4);
        // After four seconds the main camera is switched off. Samuel is placed at samStartPosition
        // relative to this object, facing 90 degrees about Y.
        CameraFollow.mainCamera.enabled = false;

        Samuel.samuelTran.position = transform.position + samStartPosition;
        Samuel.samuelTran.rotation = Quaternion.Euler(0, 90, 0);

        Samuel.samuelController.Is2dSection(true);
        CorkboardCameraFollow.SetIsFollowing(true);

        isIn2d = true;


        yield return new WaitForSeconds(4f);

        // Spins Samuel about X at 360 degrees a second for about eight seconds, roughly eight
        // turns, before control returns.
        for (float t = 0; t < 8f; t += Time.deltaTime) {
            Samuel.samuelTran.Rotate(-360 * Time.deltaTime, 0, 0);
            yield return null;
        }

        Samuel.samuelController.CanControl(true);
        Samuel.samuelController.CanDraw(true);

        // Keeps spinning until any move input arrives. After that the rigidbody is no longer
        // kinematic, so physics moves him.
        while (InkedInput.GetMoveDirection() == Vector2.zero) {
            Samuel.samuelTran.Rotate(-360 * Time.deltaTime, 0, 0);
            yield return null;
        }

        Samuel.samuelRigid.isKinematic = false;


        // t rises by three times the frame time, so this lasts about a third of a second and turns
        // at most about 240 degrees toward the start rotation. The line after the loop snaps to it
        // exactly.
        for (float t = 0; t < 1f; t += 3 * Time.deltaTime) {
            Samuel.samuelTran.rotation = Quaternion.RotateTowards(Samuel.samuelTran.rotation, Quaternion.Euler(0, 90, 0), 720 * Time.deltaTime);
            yield return null;
        }

        Samuel.samuelTran.rotation = Quaternion.Euler(0, 90, 0);
    }

    /// <summary>
    /// Shorter entry used by the skip box. It makes the same camera switch with a zero argument and
    /// does the same one-frame texture priming, but Samuel is neither moved nor has control taken,
    /// and his hat is hidden.
    /// </summary>
    IEnumerator SkipTo2D() {

        StartCoroutine(InkedRealworld.SwitchToCamera(InkedRealworld.ApartmentCameraType.CorkBoard, 0f));

        for (int i = 0; i < corkboardLocations.Length; i++) {
            corkboardLocations[i].camera.targetTexture = corkboardLocations[i].renderTexture;
            corkboardLocations[i].camera.enabled = true;

            yield return null;

            corkboardLocations[i].camera.targetTexture = null;
            corkboardLocations[i].camera.enabled = false;
        }

        CameraFollow.mainCamera.enabled = false;
        Samuel.samuelController.Is2dSection(true);

        Samuel.hat.SetActive(false);
        CorkboardCameraFollow.SetIsFollowing(true);
    }



}
