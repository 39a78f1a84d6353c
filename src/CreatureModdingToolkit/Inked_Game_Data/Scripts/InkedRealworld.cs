/*
 * Switches between two views. In the paper world, CameraFollow.mainCamera renders to the screen
 * and the apartment camera is off. In the real world, that camera renders into a screen-sized
 * RenderTexture shown on paperworldPaper, and the enabled apartment camera films it. Camera moves
 * lerp the apartment camera to one of three anchor cameras. The world change happens before
 * (AtStart) or after (AtEnd) the move, wrapped in an eye blink and a white fade. The static
 * currentWorld tracks the active view and starts as Paperworld.
 */
using UnityEngine;
using System.Collections;

public class InkedRealworld : MonoBehaviour {

    public static InkedRealworld inkedRealworld;
    /// <summary>
    /// Changed only by SwitchToPaperWorld and SwitchToRealWorld, after Awake sets the initial
    /// value.
    /// </summary>
    public static InkedWorlds currentWorld;

    public Camera apartmentMainCamera;
    public Camera paperworldCamera;
    public Camera tableCamera;
    public Camera corkboardCamera;

    public GameObject paperworldPaper;
    RenderTexture renderTexture;

    public enum InkedWorlds { Paperworld, Realworld }
    public enum CameraSwitchType { AtStart, AtEnd };
    public bool startSceneFromApartment;

    public enum ApartmentCameraType { Paperworld, Table, CorkBoard }

    private void Awake()
    {
        inkedRealworld = this;

        // Sized from the screen at Awake, with a 24-bit depth buffer and 4× antialiasing.
        renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
        renderTexture.antiAliasing = 4;
        paperworldPaper.GetComponent<MeshRenderer>().material.mainTexture = renderTexture;

        Vector3 scale = paperworldPaper.transform.localScale;
        // Widens the paper to the screen's aspect ratio; for example, 1920×1080 scales x by about
        // 1.78.
        scale.x *= (float)Screen.width / (float)Screen.height;
        paperworldPaper.transform.localScale = scale;

        currentWorld = InkedWorlds.Paperworld;
    }

    private void Start()
    {
        if (startSceneFromApartment)
        {
            // Enters the real world at once without a blink, then moves back to the paper view
            // over 3 s, switching worlds when the move ends.
            StartCoroutine(SwitchToRealWorld(false));
            StartCoroutine(SwitchToCamera(ApartmentCameraType.Paperworld, 3));
        }
    }

    public static IEnumerator SwitchToCamera(ApartmentCameraType apartmentCamera, float duration)
    {
        // Runs the switch on the shared instance so callers can yield on it and wait until it
        // finishes.
        yield return inkedRealworld.StartCoroutine(inkedRealworld.SwitchToCameraIE(apartmentCamera, duration));
    }
    private IEnumerator SwitchToCameraIE(ApartmentCameraType apartmentCamera, float duration)
    {
        // In the paper world the apartment camera is first snapped to the paper anchor, so the
        // move starts from the view that matches the paper.
        if (currentWorld == InkedWorlds.Paperworld)
        {
            apartmentMainCamera.transform.position = paperworldCamera.transform.position;
            apartmentMainCamera.transform.rotation = paperworldCamera.transform.rotation;
        }

        if (apartmentCamera == ApartmentCameraType.Paperworld)
        {
            // Motion blur is turned on for the move to the paper view, off for the corkboard, and
            // left as it is for the table.
            apartmentMainCamera.GetComponent<UnityStandardAssets.ImageEffects.CameraMotionBlur>().enabled = true;
            yield return StartCoroutine(SwitchCamera(paperworldCamera.transform, duration, InkedWorlds.Paperworld, CameraSwitchType.AtEnd));
            CreatorArms.SetRealworldArmsParent(inkedRealworld.transform);
        }
        else if (apartmentCamera == ApartmentCameraType.Table)
        {
            yield return StartCoroutine(SwitchCamera(tableCamera.transform, duration, InkedWorlds.Realworld, CameraSwitchType.AtStart));
        }
        else if (apartmentCamera == ApartmentCameraType.CorkBoard)
        {
            //Temporarly disabling blur when switching between to worlds
            apartmentMainCamera.GetComponent<UnityStandardAssets.ImageEffects.CameraMotionBlur>().enabled = false;
            CreatorArms.SetRealworldArmsParent(apartmentMainCamera.transform);
            yield return StartCoroutine(SwitchCamera(corkboardCamera.transform, duration, InkedWorlds.Realworld, CameraSwitchType.AtStart));
        }
    }

    private IEnumerator SwitchCamera(Transform newTransform, float duration, InkedWorlds newWorld, CameraSwitchType cameraSwitchType)
    {
        yield return null;
        bool useBlink = true;
        // Duration 0 skips the blink for an AtStart switch, but AtEnd switches always blink. It
        // also makes the step infinite, so the move finishes in one frame.
        if (duration == 0) useBlink = false;
        if (cameraSwitchType == CameraSwitchType.AtStart && newWorld != currentWorld)
        {
            if (newWorld == InkedWorlds.Paperworld)
            {
                yield return StartCoroutine(SwitchToPaperWorld(useBlink));
            }
            else if (newWorld == InkedWorlds.Realworld)
            {
                yield return StartCoroutine(SwitchToRealWorld(useBlink));
            }
        }

        Vector3 startPos = apartmentMainCamera.transform.position;
        Quaternion startRot = apartmentMainCamera.transform.rotation;
        float i = 0;
        while (i < 1)
        {
            // i advances before the lerp, and Lerp clamps t to 1, so overshoot lands exactly on
            // the target; for example, a 0.5 s move at 60 fps takes about 30 frames.
            i = i + (1f / duration) * Time.deltaTime;
            apartmentMainCamera.transform.position = Vector3.Lerp(startPos, newTransform.position, i);
            apartmentMainCamera.transform.rotation = Quaternion.Lerp(startRot, newTransform.rotation, i);
            yield return null;
        }

        if (cameraSwitchType == CameraSwitchType.AtEnd && newWorld != currentWorld)
        {
            if (newWorld == InkedWorlds.Paperworld)
            {
                yield return StartCoroutine(SwitchToPaperWorld(true));
            }
            else if (newWorld == InkedWorlds.Realworld)
            {
                yield return StartCoroutine(SwitchToRealWorld(true));
            }
        }
    }

    private IEnumerator SwitchToPaperWorld(bool useBlink)
    {
        if (useBlink)
        {
            // Order: fade out the white overlay, wait 0.7 s, close the eyes in 0.05 s, swap render
            // targets while the screen is black, then reopen. SwitchToRealWorld runs the mirror
            // order.
            InkedUI.ToggleWhiteFade(false);
            yield return new WaitForSeconds(0.7f);
            EyeBlink.CloseEyes(0.05f);
            yield return new WaitForSeconds(0.05f);
        }
        // A null target texture sends the main camera back to the screen.
        CameraFollow.mainCamera.targetTexture = null;
        apartmentMainCamera.enabled = false;
        currentWorld = InkedWorlds.Paperworld;
        if (useBlink)
        {
            EyeBlink.OpenEyes(0.2f);
        }
    }
    private IEnumerator SwitchToRealWorld(bool useBlink)
    {
        if (useBlink)
        {
            EyeBlink.CloseEyes(0.05f);
            yield return new WaitForSeconds(0.05f);
        }
        // The main camera now fills the texture on the paper mesh, which the apartment camera
        // shows.
        CameraFollow.mainCamera.targetTexture = renderTexture;
        apartmentMainCamera.enabled = true;
        currentWorld = InkedWorlds.Realworld;
        if (useBlink)
        {
            EyeBlink.OpenEyes(0.2f);
            yield return new WaitForSeconds(0.7f);
            InkedUI.ToggleWhiteFade(true);
        }
    }

    public static void CreatorSicknessAnimation()
    {
        // Trigger names must match parameters in the Animator on the apartment main camera.
        inkedRealworld.apartmentMainCamera.GetComponent<Animator>().SetTrigger("Sickness");
    }
    public static void PrologueAnimation()
    {
        inkedRealworld.apartmentMainCamera.GetComponent<Animator>().SetTrigger("Prologue");
    }
}
