/*
 * Plays a timed distortion effect on the single instance held in the static field. StartSickness
 * runs two coroutines side by side. One drives chromatic aberration, depth of field and fisheye
 * from curves on two cameras: the assigned effect scripts and the matching ones found on the
 * apartment main camera in Start. It also drives a sound's volume and pitch and ducks the music.
 * The other coroutine locks player control, moves to the table view, blinks and moves back. Every
 * static method goes through creatorSickness, so Awake must have run before any of them is called.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets.ImageEffects;

public class CreatorSickness : MonoBehaviour
{
    /// <summary>
    /// Each curve is evaluated with elapsed time divided by duration (0 to 1), then scaled: ×20 for
    /// chromatic aberration, ×10 for focal length, ×0.4 for fisheye X and ×1 for fisheye Y.
    /// </summary>
    public AnimationCurve chromaticAbberationCurve;
    public VignetteAndChromaticAberration chromaticAberrationScript;
    public AnimationCurve depthOfFieldCurve;
    public DepthOfField depthOfFieldScript;
    public AnimationCurve fisheyeCurveX;
    public AnimationCurve fisheyeCurveY;
    public Fisheye fisheyeScript;
    public AnimationCurve soundVolume;
    public AnimationCurve soundPitch;
    public AudioSource audioSource;

    private VignetteAndChromaticAberration chromaticAberrationApartmentScript;
    private DepthOfField depthOfFieldApartmentScript;
    private Fisheye fisheyeApartmentScript;

    /// <summary>
    /// Assigned in Awake, so if several instances exist, the one whose Awake runs last is the one
    /// the static methods use.
    /// </summary>
    public static CreatorSickness creatorSickness;

    private void Awake()
    {
        creatorSickness = this;
    }

    private void Start()
    {
        // Looked up in Start rather than Awake so that InkedRealworld.inkedRealworld, which is
        // assigned in that class's Awake, is already set for objects present at scene load.
        chromaticAberrationApartmentScript = InkedRealworld.inkedRealworld.apartmentMainCamera.GetComponent<VignetteAndChromaticAberration>();
        depthOfFieldApartmentScript = InkedRealworld.inkedRealworld.apartmentMainCamera.GetComponent<DepthOfField>();
        fisheyeApartmentScript = InkedRealworld.inkedRealworld.apartmentMainCamera.GetComponent<Fisheye>();
    }

    /// <summary>
    /// Starts creator sickness animation.
    /// </summary>
    public static void StartSickness(float duration, AnimationCurve soundVolume = null, AnimationCurve soundPitch = null, AudioClip audioClip = null)
    {
        // The two coroutines run in parallel: the distortion lasts exactly duration, while the
        // head bob follows its own fixed waits and camera switch times.
        creatorSickness.StartCoroutine(creatorSickness.StartSicknessIE(duration, soundVolume, soundPitch, audioClip));
        creatorSickness.StartCoroutine(creatorSickness.HeadBobIE());
        CreatorArms.Sickness();
    }

    public static void PlaySoundOnly(AudioClip audioClip)
    {
        creatorSickness.StartCoroutine(creatorSickness.PlaySoundOnlyIE(audioClip));
    }

    private System.Collections.IEnumerator PlaySoundOnlyIE(AudioClip audioClip)
    {
        audioSource.clip = audioClip;
        // Volume is reset to 1 because StartSicknessIE sets it from a curve every frame; pitch is
        // not reset here, so it keeps whatever value was last assigned.
        audioSource.volume = 1;
        audioSource.Play();
        yield return new WaitForSeconds(audioClip.length);
        audioSource.Stop();
    }

    private System.Collections.IEnumerator StartSicknessIE(float duration, AnimationCurve soundVolume, AnimationCurve soundPitch, AudioClip audioClip)
    {
        // Null curve arguments fall back to the curves set on this component; audioClip is used as
        // given.
        if (soundVolume == null) soundVolume = this.soundVolume;
        if (soundPitch == null) soundPitch = this.soundPitch;

        audioSource.clip = audioClip;
        audioSource.Play();
        chromaticAberrationScript.enabled = true;
        depthOfFieldScript.enabled = true;
        fisheyeScript.enabled = true;

        // Current effect values are saved here and written back after the loop, so the curves only
        // change values for the duration of the effect.
        float chromaticAberrationBackup = chromaticAberrationScript.chromaticAberration;
        float focalLengthBackup = depthOfFieldScript.focalLength;
        float strengthXBackup = fisheyeScript.strengthX;
        float strengthYBackup = fisheyeScript.strengthY;

        float chromaticAberrationApartmentBackup = chromaticAberrationApartmentScript.chromaticAberration;
        float focalLengthApartmentBackup = depthOfFieldApartmentScript.focalLength;
        float strengthXApartmentBackup = fisheyeApartmentScript.strengthX;
        float strengthYApartmentBackup = fisheyeApartmentScript.strengthY;

        float time = 0;
        // Music volume is read once, so ducking is always computed from the level before the
        // effect, and that level is restored after the loop.
        float musicVolume = MusicSource.audioSource.volume;
        while (time < duration)
        {
            // Time is advanced before evaluating, so the first frame already uses a positive
            // fraction, and the last frame may use a fraction slightly above 1.
            time += Time.deltaTime;
            chromaticAberrationScript.chromaticAberration = 20 * chromaticAbberationCurve.Evaluate(time / duration);
            depthOfFieldScript.focalLength = 10 * depthOfFieldCurve.Evaluate(time / duration);
            fisheyeScript.strengthX = 0.4f * fisheyeCurveX.Evaluate(time / duration);
            fisheyeScript.strengthY = 1 * fisheyeCurveY.Evaluate(time / duration);
            audioSource.volume = soundVolume.Evaluate(time / duration);
            audioSource.pitch = soundPitch.Evaluate(time / duration);

            // Ducking example with musicVolume 1: when the sound volume is 0.5, 0.2 < 0.5, so the
            // music is set to 0.2. When it is 0.1, the music is 0.3 − 0.1 = 0.2. When it is 0, the
            // music is 0.3.
            MusicSource.audioSource.volume = musicVolume * 0.2f < audioSource.volume ? musicVolume * 0.2f : musicVolume * 0.3f - audioSource.volume;

            // The same curve values are applied to the apartment camera, so both views distort
            // identically.
            chromaticAberrationApartmentScript.chromaticAberration = 20 * chromaticAbberationCurve.Evaluate(time / duration);
            depthOfFieldApartmentScript.focalLength = 10 * depthOfFieldCurve.Evaluate(time / duration);
            fisheyeApartmentScript.strengthX = 0.4f * fisheyeCurveX.Evaluate(time / duration);
            fisheyeApartmentScript.strengthY = 1 * fisheyeCurveY.Evaluate(time / duration);
            yield return new WaitForFixedUpdate();
        }
        MusicSource.audioSource.volume = musicVolume;
        audioSource.Stop();

        chromaticAberrationScript.chromaticAberration = chromaticAberrationBackup;
        depthOfFieldScript.focalLength = focalLengthBackup;
        fisheyeScript.strengthX = strengthXBackup;
        fisheyeScript.strengthY = strengthYBackup;

        chromaticAberrationApartmentScript.chromaticAberration = chromaticAberrationApartmentBackup;
        depthOfFieldApartmentScript.focalLength = focalLengthApartmentBackup;
        fisheyeApartmentScript.strengthX = strengthXApartmentBackup;
        fisheyeApartmentScript.strengthY = strengthYApartmentBackup;
    }

    public System.Collections.IEnumerator HeadBobIE()
    {
        // Sequence: wait 1 s, lock control, switch to the table over 0.1 s, trigger the camera
        // animation, wait 1 s, blink (close in 0.05 s, open in 0.2 s), wait 1 s, then return to
        // the paper view over 0.5 s.
        yield return new WaitForSeconds(1);
        Samuel.samuelController.CanControl(false);
        // Yielding the IEnumerator waits until the nested camera switch, including any world
        // switch and blink, has finished.
        yield return InkedRealworld.SwitchToCamera(InkedRealworld.ApartmentCameraType.Table, 0.1f);
        InkedRealworld.CreatorSicknessAnimation();
        yield return new WaitForSeconds(1);
        EyeBlink.CloseEyes(0.05f);
        yield return new WaitForSeconds(0.05f);
        EyeBlink.OpenEyes(0.2f);
        yield return new WaitForSeconds(1);
        yield return InkedRealworld.SwitchToCamera(InkedRealworld.ApartmentCameraType.Paperworld, 0.5f);
        // Control is restored only after the camera has fully returned to the paper view.
        Samuel.samuelController.CanControl(true);

    }
}
