/*
 * Keeps a snow particle system at a fixed offset from the camera and bends its fall with the
 * global wind. UpdateWind stores the new wind, sets the emission rate and flags a change. Update
 * eases the applied speed toward the target and rewrites particle velocity only when the speed
 * moved or the flag is set.
 */
using UnityEngine;

public class WindSnow : MonoBehaviour
{
    float snowSpeed;
    Vector3 snowDirection;
    float smoothSnowSpeed;
    bool windChanged;

    public float directionStrengthParam = 0.1f;
    public float emissionRateParam = 10.0f;

    // Start is called before the first frame update
    void Start()
    {
        WindManager.notifyAllWindObjects += UpdateWind;

        UpdateWind();
    }

    // Update is called once per frame
    void Update()
    {
        // Stays at a fixed offset from the camera, 16 units higher.
        transform.position = CameraFollow.cameraFollow.transform.position + new Vector3(5f, 16f, -5f);

        float previousSnowSpeed = smoothSnowSpeed;
        // Moves at most 5 units per second toward the target, so a change from speed 1 to 6 takes
        // one second to apply in full.
        smoothSnowSpeed = Mathf.MoveTowards(smoothSnowSpeed, snowSpeed, 5f * Time.deltaTime);

        if (previousSnowSpeed != smoothSnowSpeed || windChanged)
        {
            windChanged = false;
            // Each axis is a MinMaxCurve struct, so the edited copy has to be assigned back.
            var vel = this.GetComponent<ParticleSystem>().velocityOverLifetime;
            var x = vel.x;
            x.constantMax = directionStrengthParam * smoothSnowSpeed * this.snowDirection.x;
            vel.x = x;
            var y = vel.y;
            // The extra −2 keeps snow falling even when there is no wind.
            y.constantMax = directionStrengthParam * smoothSnowSpeed * this.snowDirection.y - 2f;
            vel.y = y;
            var z = vel.z;
            z.constantMax = directionStrengthParam * smoothSnowSpeed * this.snowDirection.z;
            vel.z = z;
        }

        
    }

    public void UpdateWind()
    {
        this.snowSpeed = WindManager.GetWindSpeed();
        this.snowDirection = WindManager.GetWindDirection();
        this.windChanged = true;

        var emiss = this.GetComponent<ParticleSystem>().emission;
        // Particles per second are emissionRateParam times wind speed: 10 × 1 = 10 with the
        // defaults, and zero wind stops emission.
        emiss.rate = new ParticleSystem.MinMaxCurve { constant = emissionRateParam * this.snowSpeed };

        // The burst of 100 particles is skipped during the first second after a level loads, so
        // the call from Start does not trigger it.
        if(this.snowSpeed != 0 && Time.timeSinceLevelLoad > 1f)
        {
            this.GetComponent<ParticleSystem>().Emit(100);
        }
    }

    /// <summary>
    /// Writes the velocity from the current smoothed values straight away, without waiting for a
    /// change.
    /// </summary>
    public void UpdateMouintainPassSnow()
    {
        var vel = this.GetComponent<ParticleSystem>().velocityOverLifetime;
        var x = vel.x;
        x.constantMax = directionStrengthParam * smoothSnowSpeed * this.snowDirection.x;
        vel.x = x;
        var y = vel.y;
        y.constantMax = directionStrengthParam * smoothSnowSpeed * this.snowDirection.y - 2f; 
        vel.y = y;
        var z = vel.z;
        z.constantMax = directionStrengthParam * smoothSnowSpeed * this.snowDirection.z;
        vel.z = z;
    }

    private void OnDestroy()
    {
        WindManager.notifyAllWindObjects -= UpdateWind;
    }
}
