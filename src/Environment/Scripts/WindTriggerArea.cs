/*
 * Changes the global wind once, the first time Samuel is inside a box placed relative to this
 * object. Continous sets the new wind permanently. OneTime waits two seconds, applies the wind for
 * oneTimeWindDuration seconds and then restores the previous wind.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindTriggerArea : MonoBehaviour
{
    public enum WindType
    {
        OneTime,
        Continous
    }

    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public WindType windType;
    [Range(0f, 10f)]
    public float windSpeed = 1f;
    public Vector3 windDirection = new Vector3(1f, 0f, 1f);
    public float oneTimeWindDuration = 3f;

    [FMODUnity.EventRef]
    public string windGust = "event:/Inked/Act 1/Wind/Wind gusts";

    Bounds triggerBounds;
    bool isDone = false;

    // Start is called before the first frame update
    void Start()
    {
        // The box is world-space and axis-aligned and is fixed at Start, so the object's rotation
        // and later movement are ignored.
        triggerBounds = new Bounds(this.transform.position + triggerPosition, triggerDimensions);
    }

    // Update is called once per frame
    void Update()
    {
        if (!isDone && triggerBounds.Contains(Samuel.samuelTran.position))
        {
            // isDone is set before acting, so this area never fires a second time.
            isDone = true;
            if (windType == WindType.Continous)
            {
                WindManager.SetWind(windSpeed, windDirection);
            }
            else if (windType == WindType.OneTime)
            {
                StartCoroutine(OneTimeIE());
            }
        }
    }

    IEnumerator OneTimeIE()
    {
        // The gust sound plays only for speeds above 1, and it plays at once, before the
        // two-second wait.
        if (windSpeed > 1f)
        {
            FMODUnity.RuntimeManager.PlayOneShot(windGust, transform.position);
        }

        yield return new WaitForSeconds(2f);

        float oldSpeed = WindManager.GetWindSpeed();
        Vector3 oldDirection = WindManager.GetWindDirection();

        WindManager.SetWind(windSpeed, windDirection);

        yield return new WaitForSeconds(oneTimeWindDuration);

        // Restores the earlier wind only if nothing has replaced this one in the meantime. For
        // example, if another area set speed 3 during the gust, speed 3 stays.
        if (WindManager.GetWindSpeed() == windSpeed && WindManager.GetWindDirection() == windDirection)
        {
            WindManager.SetWind(oldSpeed, oldDirection);
        }
    }
}
