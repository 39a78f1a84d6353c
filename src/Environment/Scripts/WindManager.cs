/*
 * Keeps one shared wind speed and direction in static fields. SetWind replaces them and then calls
 * every subscribed handler, which reads them back through the getters.
 */
using UnityEngine;

public class WindManager : MonoBehaviour
{
     public static event UpdateWindDelegate notifyAllWindObjects;
     public delegate void UpdateWindDelegate();

    static float windSpeed;
    static Vector3 windDirection;

    private void Awake()
    {
        // Each WindManager that wakes resets the shared wind to speed 1 along (1, 0, 1).
        WindManager.windSpeed = 1f;
        WindManager.windDirection = new Vector3(1f, 0f, 1f);
    }

    public static void SetWind(float newWindSpeed, Vector3 newWindDirection)
    {
        WindManager.windSpeed = newWindSpeed;
        WindManager.windDirection = newWindDirection;

        // With no subscribers the event is null, so it is only invoked when handlers exist.
        if (notifyAllWindObjects != null)
        {
            notifyAllWindObjects();
        }
    }

    public static float GetWindSpeed()
    {
        return WindManager.windSpeed;
    }

    public static Vector3 GetWindDirection()
    {
        return WindManager.windDirection;
    }
}
