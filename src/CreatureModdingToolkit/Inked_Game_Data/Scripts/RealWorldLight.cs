/*
 * Limits this light to the RealWorldShadow layer and scales its intensity relative to the value
 * read at Awake, so SetLight(1) restores it and SetLight(0.5) halves it.
 */
using UnityEngine;

public class RealWorldLight : MonoBehaviour
{
    public static RealWorldLight realWorldLight;
    float intensity;

    private void Awake()
    {
        realWorldLight = this;
        GetComponent<Light>().cullingMask = 1 << LayerMask.NameToLayer("RealWorldShadow");
        intensity = GetComponent<Light>().intensity;
    }

    public void SetLight(float intens)
    {
        GetComponent<Light>().intensity = intens * intensity;
    }
}
