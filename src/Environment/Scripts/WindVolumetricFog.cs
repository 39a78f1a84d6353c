/*
 * Moves a fog particle system with the global wind. UpdateWind only copies the wind values. Update
 * eases the speed toward them, drifts the whole object while Samuel is near, and rewrites particle
 * velocity when the speed or direction has changed.
 */
using UnityEngine;

public class WindVolumetricFog : MonoBehaviour
{
    float windSpeed;
    Vector3 windDirection;
    Vector3 appliedWindDirection;
    float smoothWindSpeed;

    public float worldMovementSpeedParam = 0.1f;
    public float windEffectRadius = 100f;

    // Start is called before the first frame update
    void Start()
    {
        WindManager.notifyAllWindObjects += UpdateWind;

        UpdateWind();
    }

    // Update is called once per frame
    void Update()
    {
        float previousWindSpeed = smoothWindSpeed;
        // Moves at most 5 units per second toward the target speed.
        smoothWindSpeed = Mathf.MoveTowards(smoothWindSpeed, windSpeed, 5f * Time.deltaTime);

        // Within windEffectRadius of Samuel, 100 by default, the object drifts at smoothed speed ×
        // worldMovementSpeedParam units per second along the wind.
        if (Vector3.Distance(transform.position, Samuel.samuelTran.position) < windEffectRadius)
        {
            transform.position += windDirection * smoothWindSpeed * worldMovementSpeedParam * Time.deltaTime;
        }

        // appliedWindDirection holds the last direction written, so a change of direction alone
        // still updates the particles.
        if (previousWindSpeed != smoothWindSpeed || appliedWindDirection != windDirection)
        {
            var vel = GetComponent<ParticleSystem>().velocityOverLifetime;
            var x = vel.x;
            // Velocity on each axis is 0.2 × smoothed speed × that axis of the direction. With
            // direction (1,0,1) and speed 1, that gives 0.2 on x and z.
            x.constantMax = 0.2f * smoothWindSpeed * this.windDirection.x;
            vel.x = x;
            var y = vel.y;
            y.constantMax = 0.2f * smoothWindSpeed * this.windDirection.y;
            vel.y = y;
            var z = vel.z;
            z.constantMax = 0.2f * smoothWindSpeed * this.windDirection.z;
            vel.z = z;
            appliedWindDirection = windDirection;
        }
    }

    public void UpdateWind()
    {
        this.windSpeed = WindManager.GetWindSpeed();
        this.windDirection = WindManager.GetWindDirection();
    }

    private void OnDestroy()
    {
        WindManager.notifyAllWindObjects -= UpdateWind;
    }
}
