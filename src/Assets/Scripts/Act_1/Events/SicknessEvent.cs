/*
 * Plays a sickness sequence when switched: an optional creator-arms cue, a head-bob cutscene, a
 * clip with curve-driven volume and pitch, and camera distortion. Start finds chromatic
 * aberration, depth of field and fisheye on both the main and the apartment camera, plus the main
 * camera's AudioSource, and records the effect settings. OnSwitch starts the chosen parts as
 * separate coroutines, so they run side by side. ResetEvent stops them all and restores the
 * recorded settings, the audio and the subtitle.
 */
using System.Collections;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class SicknessEvent : Switchable
{
    public AnimationCurve chromaticAbberationCurve;
    public AnimationCurve depthOfFieldCurve;
    public AnimationCurve fisheyeCurveX;
    public AnimationCurve fisheyeCurveY;
    public AnimationCurve soundVolumeCurve;
    public AnimationCurve soundPitchCurve;
    public AudioClip audioClip;
    public bool useCameraEffects = true;
    public bool showCreatorArms;
    public bool useHeadBob;
    public Subtitle subtitle;

    public float duration = 8f;

    private VignetteAndChromaticAberration chromaticAberration;
    private DepthOfField depthOfField;
    private Fisheye fisheye;

    private VignetteAndChromaticAberration chromaticAberrationApartment;
    private DepthOfField depthOfFieldApartment;
    private Fisheye fisheyeApartment;

    private AudioSource audioSource;

    private float chromaticAberrationBackup;
    private float focalLengthBackup;
    private float strengthXBackup;
    private float strengthYBackup;

    private float chromaticAberrationApartmentBackup;
    private float focalLengthApartmentBackup;
    private float strengthXApartmentBackup;
    private float strengthYApartmentBackup;

    void Start()
    {
        // A duration of -1 fits the clip plus one second, e.g. a 6.5 s clip gives 7.5 s.
        if (duration == -1f && audioClip != null)
        {
            duration = audioClip.length + 1f;
        }

        chromaticAberration = CameraFollow.mainCamera.GetComponent<VignetteAndChromaticAberration>();
        depthOfField = CameraFollow.mainCamera.GetComponent<DepthOfField>();
        fisheye = CameraFollow.mainCamera.GetComponent<Fisheye>();
        chromaticAberrationApartment = InkedRealworld.inkedRealworld.apartmentMainCamera.GetComponent<VignetteAndChromaticAberration>();
        depthOfFieldApartment = InkedRealworld.inkedRealworld.apartmentMainCamera.GetComponent<DepthOfField>();
        fisheyeApartment = InkedRealworld.inkedRealworld.apartmentMainCamera.GetComponent<Fisheye>();
        audioSource = CameraFollow.mainCamera.GetComponent<AudioSource>();

        // Recorded here too so ResetEvent has values to restore before the event ever runs.
        chromaticAberrationBackup = chromaticAberration.chromaticAberration;
        focalLengthBackup = depthOfField.focalLength;
        strengthXBackup = fisheye.strengthX;
        strengthYBackup = fisheye.strengthY;

        chromaticAberrationApartmentBackup = chromaticAberrationApartment.chromaticAberration;
        focalLengthApartmentBackup = depthOfFieldApartment.focalLength;
        strengthXApartmentBackup = fisheyeApartment.strengthX;
        strengthYApartmentBackup = fisheyeApartment.strengthY;
    }

    public override void OnSwitch(Switch newSwitch = null)
    {
        if (showCreatorArms)
        {
            CreatorArms.Sickness();
        }

        if (useHeadBob)
        {
            StartCoroutine(HeadBobIE());
        }

        if (audioClip != null)
        {
            StartCoroutine(PlaySound());
        }

        if (useCameraEffects)
        {
            StartCoroutine(StartSicknessIE());
        }
    }

    IEnumerator StartSicknessIE()
    {
        chromaticAberration.enabled = true;
        depthOfField.enabled = true;
        fisheye.enabled = true;

        // Re-recorded on each run, so the end of this run restores the settings that were in place
        // when it began.
        chromaticAberrationBackup = chromaticAberration.chromaticAberration;
        focalLengthBackup = depthOfField.focalLength;
        strengthXBackup = fisheye.strengthX;
        strengthYBackup = fisheye.strengthY;

        chromaticAberrationApartmentBackup = chromaticAberrationApartment.chromaticAberration;
        focalLengthApartmentBackup = depthOfFieldApartment.focalLength;
        strengthXApartmentBackup = fisheyeApartment.strengthX;
        strengthYApartmentBackup = fisheyeApartment.strengthY;

        // i is normalized time from 0 to 1 across duration seconds; with duration 8, i reaches 0.5
        // after about 4 s. A curve output of 1 gives aberration 20, focal length 10, and fisheye
        // 0.4 by 1.0.
        for (float i = 0; i < 1f; i += (Time.deltaTime / duration))
        {
            chromaticAberration.chromaticAberration = 20f * chromaticAbberationCurve.Evaluate(i);
            depthOfField.focalLength = 10f * depthOfFieldCurve.Evaluate(i);
            fisheye.strengthX = 0.4f * fisheyeCurveX.Evaluate(i);
            fisheye.strengthY = 1.0f * fisheyeCurveY.Evaluate(i);

            // The apartment camera gets identical values so both views distort alike.
            chromaticAberrationApartment.chromaticAberration = 20f * chromaticAbberationCurve.Evaluate(i);
            depthOfFieldApartment.focalLength = 10f * depthOfFieldCurve.Evaluate(i);
            fisheyeApartment.strengthX = 0.4f * fisheyeCurveX.Evaluate(i);
            fisheyeApartment.strengthY = 1.0f * fisheyeCurveY.Evaluate(i);

            yield return null;
        }

        // Only the parameters return to their recorded values; the three components stay enabled.
        chromaticAberration.chromaticAberration = chromaticAberrationBackup;
        depthOfField.focalLength = focalLengthBackup;
        fisheye.strengthX = strengthXBackup;
        fisheye.strengthY = strengthYBackup;

        chromaticAberrationApartment.chromaticAberration = chromaticAberrationApartmentBackup;
        depthOfFieldApartment.focalLength = focalLengthApartmentBackup;
        fisheyeApartment.strengthX = strengthXApartmentBackup;
        fisheyeApartment.strengthY = strengthYApartmentBackup;
    }

    IEnumerator PlaySound()
    {
        if (subtitle != null)
        {
            subtitle.Show();
        }
        // Reuses the main camera's AudioSource, replacing whatever clip it held.
        audioSource.clip = audioClip;
        audioSource.Play();

        // Same normalized timeline as the camera effects, so sound and image line up when both
        // run.
        for (float i = 0; i < 1f; i += (Time.deltaTime / duration))
        {
            audioSource.volume = soundVolumeCurve.Evaluate(i);
            audioSource.pitch = soundPitchCurve.Evaluate(i);
            yield return null;
        }

        // Stops at the end of duration even if the clip is longer.
        audioSource.Stop();
    }

	/// <summary>
	/// Takes control away, cuts to the table camera, and plays the creator animation and a short
	/// blink (closed for 0.05 s, opening over 0.2 s). It then returns to the paperworld camera and
	/// gives control back; each SwitchToCamera result is yielded before continuing.
	/// </summary>
	public IEnumerator HeadBobIE()
	{
		yield return new WaitForSeconds(1f);

		Samuel.samuelController.CanControl(false);

		yield return InkedRealworld.SwitchToCamera(InkedRealworld.ApartmentCameraType.Table, 0.1f);
		
		InkedRealworld.CreatorSicknessAnimation();

		yield return new WaitForSeconds(1f);

		EyeBlink.CloseEyes(0.05f);
		yield return new WaitForSeconds(0.05f);
		EyeBlink.OpenEyes(0.2f);

		yield return new WaitForSeconds(1f);
		
		yield return InkedRealworld.SwitchToCamera(InkedRealworld.ApartmentCameraType.Paperworld, 0.5f);

		Samuel.samuelController.CanControl(true);
	}

    public void ResetEvent()
    {
        // Halts all three sequences wherever they are before the settings are restored, so no
        // running loop overwrites them afterwards.
        StopAllCoroutines();
        chromaticAberration.chromaticAberration = chromaticAberrationBackup;
        depthOfField.focalLength = focalLengthBackup;
        fisheye.strengthX = strengthXBackup;
        fisheye.strengthY = strengthYBackup;

        chromaticAberrationApartment.chromaticAberration = chromaticAberrationApartmentBackup;
        depthOfFieldApartment.focalLength = focalLengthApartmentBackup;
        fisheyeApartment.strengthX = strengthXApartmentBackup;
        fisheyeApartment.strengthY = strengthYApartmentBackup;

        audioSource.Stop();
        if (subtitle != null)
        {
            subtitle.Hide();
        }
    }
}
