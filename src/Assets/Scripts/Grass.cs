/*
 * Bends the first child of a grass tuft. Wind events from WindManager set an idle lean, and
 * colliders passing through push the child away from them. Update turns the child toward finalRot
 * at a fixed speed and stops once the child has returned near idle after the collider leaves. A
 * static timestamp throttles the rustle sound across all tufts.
 */
using UnityEngine;


public class Grass : MonoBehaviour
{
    private Transform grassTran;

    private Quaternion startRot;
    /// <summary>
    /// idleRot is what finalRot falls back to on trigger exit.
    /// </summary>
    private Quaternion idleRot;//Equal to start rot unless the wind speed changes
    private Quaternion finalRot;

    private bool isTriggered;
    private bool isMoving;

    private float maxAngle = 20;
    private float grassRotationSpeed = 120;

    [FMODUnity.EventRef] public string grassClip = "event:/Inked/Act 1/Grass & Thorns/Passing through grass";

    /// <summary>
    /// Shared by every tuft, so a crowd of tufts entered together plays only one rustle.
    /// </summary>
    private static float lastGrassSoundTime;

    public void Start()
    {
        grassTran = transform.GetChild(0);
        startRot = grassTran.rotation;
        WindManager.notifyAllWindObjects += UpdateWind;

        UpdateWind();
    }

    void Update()
    {
        if (isMoving)
        {
            grassTran.rotation = Quaternion.RotateTowards(grassTran.rotation, finalRot, grassRotationSpeed * Time.deltaTime);
            // Movement only stops when nothing is inside and the child is within 1 degree of idle.
            if (!isTriggered && Quaternion.Angle(grassTran.rotation, idleRot) < 1f)
            {
                isMoving = false;
            }
        }

    }


    void OnTriggerEnter(Collider other)
    {
        isMoving = true;
        isTriggered = true;
        if (Time.time - lastGrassSoundTime > 0.5f)
        {
            FMODUnity.RuntimeManager.PlayOneShot(grassClip, transform.position);
            // Backdating by up to 0.3 s lets the next rustle come 0.2 to 0.5 s later rather than
            // always 0.5 s.
            lastGrassSoundTime = Time.time - Random.Range(0, 0.3f);
        }
    }

    void OnTriggerStay(Collider other)
    {
        float xDif = other.transform.position.x - transform.position.x;
        float zDif = other.transform.position.z - transform.position.z;
        Vector2 dir = new Vector2(xDif, zDif).normalized;
        // Leans away from the collider in the horizontal plane. A collider straight along +x gives
        // an extra 20° roll, and one along +z gives −20° pitch, added to the idle angles.
        finalRot = Quaternion.Euler(-dir.y * maxAngle + idleRot.eulerAngles.x, idleRot.eulerAngles.y, dir.x * maxAngle + idleRot.eulerAngles.z);
    }


    void OnTriggerExit(Collider other)
    {
        finalRot = idleRot;
        isTriggered = false;
    }

    public void UpdateWind()
    {
        isMoving = true;
        // Wind speed of 1 or less counts as calm and restores the start rotation.
        if (WindManager.GetWindSpeed() <= 1)
        {
            idleRot = startRot;
            finalRot = idleRot;
            return;
        }
        // Tilt axis is the wind direction turned 90° about y, and the lean is speed × 5 degrees.
        // For example, speed 4 leans 20°.
        Vector3 eulerToTurnAround = Quaternion.Euler(0f, 90f, 0f) * WindManager.GetWindDirection();
        Quaternion newWindRot = Quaternion.AngleAxis(WindManager.GetWindSpeed() * 5, eulerToTurnAround);
        idleRot = startRot * newWindRot;

        finalRot = idleRot;
    }

    void OnDestroy()
    {
        // Removes the handler added in Start so the wind event no longer reaches this destroyed
        // tuft.
        WindManager.notifyAllWindObjects -= UpdateWind;

    }
}
