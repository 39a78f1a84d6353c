/*
 * A lever Samuel pulls by hand. Update shows the interact icon when he is near, controllable, at
 * most 0.2 below the pivot, and the lever is unswitched. On the interact button it starts
 * MoveSamuel, which walks and turns him to the nearest of four sides, plays the pull, then runs
 * MoveLever to swing the stick and notify switchables. With useBothSides each pull re-arms the
 * lever and raises sideCounter, so the next pull swings back and picks mirrored animations.
 * isSwitchingAnyLever is shared by all levers and stays true from a pull until control returns.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;

public class SwitchLever : Switch
{
    public Transform stick;
    public Transform finalStickTran;
    public bool useBothSides;
    public float snapOnDistance = 2f;

    [EventRef]
    public string leverClip = "event:/Inked/Act 1/Interactable/Lever";

    private Quaternion startStickRot;

    private GameObject interactIconGO;
    private InteractIcon interactIcon;

    private int sideCounter;

    public static bool isSwitchingAnyLever = false;

    void Start()
    {
        interactIconGO = (GameObject)Instantiate(InkedPrefabs.inkedPrefabs.interactIconPrefab, transform.position + new Vector3(0, 1, 0), InkedPrefabs.inkedPrefabs.interactIconPrefab.transform.rotation);
        interactIcon = interactIconGO.GetComponent<InteractIcon>();
        interactIcon.parentTran = transform;
        interactIcon.EnableIcon(false, true);

        startStickRot = stick.localRotation;
    }

    void Update()
    {
        if(!isSwitched && Samuel.samuelController.CanControl() && Vector3.Distance(Samuel.samuelTran.position, transform.position) < snapOnDistance)
        {
            // The pivot may be at most 0.2 above Samuel: a pivot at 1.0 and Samuel at 0.7 differ
            // by 0.3, so the icon hides.
            if(transform.position.y - Samuel.samuelTran.position.y < 0.2f)
            {
                // While he carries or snaps an object or is in the air, the icon shows with its
                // second flag false and input is ignored.
                if (!Pickable.anyObjectPicked && !SnapOnBase.AnyObjectSnapped() && Samuel.samuelController.IsGrounded())
                {
                    interactIcon.EnableIcon(true, true);
                    if(InkedInput.InteractButtonDown())
                    {
                        InkedInput.interactedThisFrame = true;
                        StartCoroutine(MoveSamuel());
                    }
                }
                else
                {
                    interactIcon.EnableIcon(true, false);
                }
            }
            else
            {
                interactIcon.EnableIcon(false, true);
            }
        }
        else
        {
            interactIcon.EnableIcon(false, true);
        }
    }

    public override void ResetSwitch()
    {
        // Nothing to undo if the lever was never pulled.
        if (!isSwitched && sideCounter == 0)
        {
            return;
        }

        StartCoroutine(ResetLeverIE());
    }

    IEnumerator MoveSamuel()
    {
        InkedUI.SetCanRestartCheckpoint(false); // Current checkpoint can't be restarted when lever is being pulled

        isSwitched = true;
        isSwitchingAnyLever = true;

        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);

        // Both colliders stay off until MoveLever's final 1.3 s wait ends.
        stick.GetComponent<Collider>().enabled = false;
        GetComponent<Collider>().enabled = false;

        Vector3 samPositionOffset = CalculateSamPositionOffset();
        float rotationIndex = CalculateRotationIndex(samPositionOffset);

        // Only index 1 keeps a full unit from the pivot; all other sides stand 0.5 away.
        if (rotationIndex != 1)
        {
            samPositionOffset *= 0.5f;
        }

        Vector3 finalPos = transform.position + samPositionOffset;
        Vector3 startPos = Samuel.samuelTran.position;

        // Takes about 0.5 s; finalPos takes his current height so only x and z are driven. The
        // turn rate is the local bearing to the pivot in radians times 360 degrees per second, so
        // a pivot 90 degrees to his right gives about 565.
        for (float i = 0; i < 1f; i += 2f * Time.deltaTime)
        {
            finalPos.y = Samuel.samuelTran.position.y;
            Samuel.samuelTran.position = Vector3.Lerp(startPos, finalPos, i);

			Vector3 towardSnapOn = transform.position - Samuel.samuelTran.position;
			Vector3 towardSnapOnLocal = Samuel.samuelTran.InverseTransformDirection(towardSnapOn);
			float turnAmount = Mathf.Atan2(towardSnapOnLocal.x, towardSnapOnLocal.z);
			Samuel.samuelTran.Rotate(0, turnAmount * 360f * Time.deltaTime, 0);

            yield return null;
        }

        Samuel.PullLever();

		// For 1.3 s the animator override gets 0.1 per index, e.g. 0.2 for index 2.
		for (float i = 0; i < 1.3f; i += Time.deltaTime)
		{
            Samuel.samuelController.UpdateAnimatorOverrideImmediate(0.1f * rotationIndex, 0f);
			yield return null;
		}
		
        StartCoroutine(MoveLever());
    }

    IEnumerator MoveLever()
    {
        // Set here too because SimulateLeverSwitch enters without MoveSamuel.
        isSwitched = true;

        RuntimeManager.PlayOneShot(leverClip, transform.position);
        InkedInput.VibrateJoystick(this, 0.2f, 0.2f);

        float i = 0;
        while (i < 1f)
        {
            i += Time.deltaTime;
            // Even counts swing from start to final, odd ones back.
            if (sideCounter % 2 == 0)
            {
                stick.localRotation = Quaternion.Lerp(startStickRot, finalStickTran.localRotation, i);
            }
            else
            {
                stick.localRotation = Quaternion.Lerp(finalStickTran.localRotation, startStickRot, i);
            }
            yield return null;
        }

        OnSwitch();

        InkedInput.VibrateJoystick(this, 0.2f, 0.2f);

        if (useBothSides)
        {
            isSwitched = false;
            sideCounter++;
        }

        // This tail also runs for SimulateLeverSwitch, which hands control and drawing back to
        // Samuel as well.
        yield return new WaitForSeconds(1.3f);

        Samuel.samuelController.CanControl(true);
        Samuel.samuelController.CanDraw(true);

        isSwitchingAnyLever = false;

        stick.GetComponent<Collider>().enabled = true;
        GetComponent<Collider>().enabled = true;

        InkedUI.SetCanRestartCheckpoint(true); // Switch happened so safe to mark checkpoint as restartable again
    }

    IEnumerator ResetLeverIE()
    {
        RuntimeManager.PlayOneShot(leverClip, transform.position);
        float i = 0;
        while (i < 1f)
        {
            i += Time.deltaTime;
            // Always swings from the final to the starting rotation over about a second, then
            // clears the side count.
            stick.localRotation = Quaternion.Lerp(finalStickTran.localRotation, startStickRot, i);
            yield return null;
        }

        sideCounter = 0;
        isSwitched = false;
    }

    public void SimulateLeverSwitch()
    {
        StartCoroutine(MoveLever());
    }

    /// <summary>
    /// Returns the unit world axis toward Samuel's larger horizontal offset; ties go to x. Example:
    /// dx -1 and dz 0.5 give left.
    /// </summary>
    private Vector3 CalculateSamPositionOffset()
    {
        float x = Samuel.samuelTran.position.x - transform.position.x;
        float z = Samuel.samuelTran.position.z - transform.position.z;

        if (Mathf.Abs(x) < Mathf.Abs(z))
        {
            if (z > 0)
            {
                return Vector3.forward;
            }
            return Vector3.back;
        }

        if (x > 0)
        {
            return Vector3.right;
        }

        return Vector3.left;
    }

    /// <summary>
    /// Maps the axis to an animation index by its angle, within 10 degrees, to the lever's forward
    /// and right; an odd sideCounter swaps 2 with 3 and 1 with 0. An axis near none of these, as
    /// for a lever turned 45 degrees, gives 0.
    /// </summary>
    private float CalculateRotationIndex(Vector3 samPositionOffset)
    {
        if(Vector3.Angle(transform.forward, samPositionOffset) < 10f)
        {
            if (sideCounter % 2 == 0)
            {
                return 2;
            }
            return 3;
        }
        
        if(Vector3.Angle(transform.forward, samPositionOffset) > 170f)
        {
            if (sideCounter % 2 == 0)
            {
                return 3;
            }
            return 2;
        }
        
        if(Vector3.Angle(transform.right, samPositionOffset) < 10f)
        {
            if (sideCounter % 2 == 0)
            {
                return 1;
            }
            return 0;
        }

        if (Vector3.Angle(transform.right, samPositionOffset) > 170f)
        {
            if (sideCounter % 2 == 0)
            {
                return 0;
            }
            return 1;
        }

        return 0;
    }
}
