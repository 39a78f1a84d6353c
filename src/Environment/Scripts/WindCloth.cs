/*
 * Applies the global wind to this object's Cloth once at start and again on each WindManager
 * change. It unsubscribes when destroyed.
 */
using UnityEngine;

public class WindCloth : MonoBehaviour
{
    public float windSpeedFactor;
    public float windRandomFactor;

    void Start()
    {
        WindManager.notifyAllWindObjects += UpdateWind;
        UpdateWind();
    }

    public void UpdateWind()
    {
        // Both accelerations point along the normalized wind direction. Each is scaled by the wind
        // speed times its own factor.
        this.GetComponent<Cloth>().externalAcceleration = windSpeedFactor * WindManager.GetWindSpeed() * WindManager.GetWindDirection().normalized;
        this.GetComponent<Cloth>().randomAcceleration = windRandomFactor * WindManager.GetWindSpeed() * WindManager.GetWindDirection().normalized;
    }

    private void OnDestroy()
    {
        WindManager.notifyAllWindObjects -= UpdateWind;
    }
}
