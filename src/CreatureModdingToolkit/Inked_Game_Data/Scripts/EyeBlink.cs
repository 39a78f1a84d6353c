/*
 * Fakes eyelids with two black UI panels. Closing slides them from one canvas height above and
 * below into the positions they had at Start; opening slides them back out. Opening also starts a
 * depth-of-field blur on CameraFollow.mainCamera that fades to 0. The static methods act on the
 * single instance set in Awake. isOpened flips at call time, so a repeated call in the same
 * direction does nothing, and isBlinking is true while an animation runs.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;

public class EyeBlink : MonoBehaviour
{
    public RectTransform top;
    public RectTransform bottom;
    public RectTransform canvas;
    public bool startWithEyesOpen;
    public float startEyesOpeningDuration = 0.2f;

    static EyeBlink eyeBlink;

    Vector3 startPosTop;
    Vector3 startPosBottom;
    bool isOpened;
    bool isBlinking;

    private void Awake()
    {
        eyeBlink = this;
    }

    void Start()
    {
        top.GetComponent<Image>().enabled = true;
        bottom.GetComponent<Image>().enabled = true;

        // Positions at Start are taken as the closed-eyelid positions; every open position is
        // computed from them.
        startPosTop = top.anchoredPosition3D;
        startPosBottom = bottom.anchoredPosition3D;
        if (startWithEyesOpen)
        {
            isOpened = true;
            // Open state: each panel is moved a full canvas height outward; for example, with a
            // 1080-high canvas the top panel sits 1080 units above its closed position.
            top.anchoredPosition3D = startPosTop + Vector3.up * canvas.rect.height;
            bottom.anchoredPosition3D = startPosBottom + Vector3.down * canvas.rect.height;
        }
        else
        {
            isOpened = false;
            // Without startWithEyesOpen the scene begins black and the eyes open over
            // startEyesOpeningDuration, with the blur.
            OpenEyes(startEyesOpeningDuration);
        }
    }

    /// <summary>
    /// Closes the eyes with a black screen.
    /// </summary>
    public static void CloseEyes(float duration)
    {
        // isOpened changes immediately, so an opposite call made during an animation starts a
        // second coroutine while the first is still moving the panels.
        if (eyeBlink.isOpened)
        {
            eyeBlink.isOpened = false;
            eyeBlink.StartCoroutine(eyeBlink.CloseEyesIE(duration));
        }
    }

    /// <summary>
    /// Opens the eyes with a black screen. Triggers eyes blur.
    /// </summary>
    public static void OpenEyes(float duration)
    {
        if (!eyeBlink.isOpened)
        {
            eyeBlink.isOpened = true;
            eyeBlink.StartCoroutine(eyeBlink.OpenEyesIE(duration));
        }
    }

    private IEnumerator CloseEyesIE(float duration)
    {
        isBlinking = true;
        float i = 0;
        while (i < 1)
        {
            top.anchoredPosition3D = Vector3.Lerp(startPosTop + Vector3.up * canvas.rect.height, startPosTop, i);
            bottom.anchoredPosition3D = Vector3.Lerp(startPosBottom + Vector3.down * canvas.rect.height, startPosBottom, i);
            yield return null;
            // i advances after the yield, so the first frame shows the start pose. With duration 0
            // the step is infinite and the loop ends after one frame.
            i += Time.deltaTime / duration;
        }

        // The loop stops once i passes 1, so the end pose is set explicitly.
        top.anchoredPosition3D = Vector3.Lerp(startPosTop + Vector3.up * canvas.rect.height, startPosTop, 1);
        bottom.anchoredPosition3D = Vector3.Lerp(startPosBottom + Vector3.down * canvas.rect.height, startPosBottom, 1);
        isBlinking = false;
    }

    private IEnumerator OpenEyesIE(float duration)
    {
        isBlinking = true;

        // The blur runs in parallel with the opening motion.
        StartCoroutine(EyesBlurIE(duration));

        float i = 0;
        while (i < 1)
        {
            top.anchoredPosition3D = Vector3.Lerp(startPosTop, startPosTop + Vector3.up * canvas.rect.height, i);
            bottom.anchoredPosition3D = Vector3.Lerp(startPosBottom, startPosBottom + Vector3.down * canvas.rect.height, i);
            yield return null;
            i += Time.deltaTime / duration;
        }

        top.anchoredPosition3D = Vector3.Lerp(startPosTop, startPosTop + Vector3.up * canvas.rect.height, 1);
        bottom.anchoredPosition3D = Vector3.Lerp(startPosBottom, startPosBottom + Vector3.down * canvas.rect.height, 1);
        isBlinking = false;
    }

    private IEnumerator EyesBlurIE(float duration)
    {
        // Focal length jumps to 6 and holds for duration − 0.5 s only when duration exceeds 0.5.
        // It then ramps to 0 over about one second whatever the duration; for example, a 0.2 s
        // opening gives no hold and a 1 s ramp.
        CameraFollow.mainCamera.GetComponent<DepthOfField>().focalLength = 6;
        if (duration > 0.5f)
        {
            yield return new WaitForSeconds(duration - 0.5f);
        }
        float i = 0;
        while (i < 1)
        {
            CameraFollow.mainCamera.GetComponent<DepthOfField>().focalLength = 6 * (1 - i);
            yield return null;
            i += Time.deltaTime;
        }
        CameraFollow.mainCamera.GetComponent<DepthOfField>().focalLength = 0;
    }

    public static bool EyesOpen()
    {
        // False while an opening is still animating, even though isOpened is already true.
        return eyeBlink.isOpened && !eyeBlink.isBlinking;
    }
}
