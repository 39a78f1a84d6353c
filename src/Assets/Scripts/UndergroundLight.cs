/*
 * Scales and fades a light mask toward lightRange. Every instance is in the static
 * undergroundLights from Start until OnDestroy, and Moth scans that list. Update moves
 * currentLightRange toward lightRange at lightSpeed per second and maps its ratio to
 * startLightRange onto the mask's scale and renderer alpha. ChangeLightImmediate applies the same
 * mapping without easing. Every half second, CheckLight stamps lastTimeLighted if Samuel is inside
 * lightRange.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UndergroundLight : MonoBehaviour
{
    public static List<UndergroundLight> undergroundLights = new List<UndergroundLight>();

    /// <summary>
    /// Shared by all lights: the latest time Samuel was inside any light's range.
    /// </summary>
    public static float lastTimeLighted;

    public float lightRange = 2;
    public float lightSpeed = 2;

    public Transform lightMaskTransform;
    public bool isDynamic;

    public Vector3 glowbridgeOffScale;

    private float startLightRange;
    private float currentLightRange;

    private Vector3 startScale;

    void Awake()
    {
        // Awake captures the start values before other components' Start methods change
        // lightRange, such as Lightplate zeroing it.
        startScale = lightMaskTransform.localScale;
        startLightRange = lightRange;
        currentLightRange = lightRange;
    }

    // Start is called before the first frame update
    void Start()
    {
        undergroundLights.Add(this);
        StartCoroutine(CheckLight());
    }

    void Update()
    {
        if (lightRange != currentLightRange)
        {
            currentLightRange = Mathf.MoveTowards(currentLightRange, lightRange, lightSpeed * Time.deltaTime);
            // E.g. startLightRange 4 and current 2 put the scale halfway between
            // glowbridgeOffScale and startScale, with alpha 0.5; Vector3.Lerp clamps ratios above
            // 1 to startScale.
            lightMaskTransform.localScale = Vector3.Lerp(glowbridgeOffScale, startScale, currentLightRange / startLightRange);

            Renderer[] sphereRenderers = lightMaskTransform.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in sphereRenderers)
            {
                Color c = r.material.color;
                c.a = currentLightRange / startLightRange;
                r.material.color = c;
            }
        }

        if (isDynamic)
        {
            // LookAt followed by a 180 degree turn leaves the mask's forward pointing away from
            // the camera.
            lightMaskTransform.LookAt(CameraFollow.mainCamera.transform);
            lightMaskTransform.Rotate(0, 180, 0, Space.Self);
        }
    }

    public void ChangeLightImmediate()
    {
        currentLightRange = lightRange;
        lightMaskTransform.localScale = Vector3.Lerp(glowbridgeOffScale, startScale, currentLightRange / startLightRange);

        Renderer[] sphereRenderers = lightMaskTransform.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in sphereRenderers)
        {
            Color c = r.material.color;
            c.a = currentLightRange / startLightRange;
            r.material.color = c;
        }
    }

    IEnumerator CheckLight()
    {
        while (true)
        {
            // Tests the target lightRange rather than the eased current range.
            if (Vector3.Distance(Samuel.samuelTran.position, transform.position) < lightRange)
                lastTimeLighted = Time.time;

            yield return new WaitForSeconds(0.5f);
        }
    }

    void OnDestroy()
    {
        undergroundLights.Remove(this);
    }
}
