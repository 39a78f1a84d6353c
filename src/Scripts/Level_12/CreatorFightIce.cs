/*
 * Runs an ice fight once the player's position enters a box: the water door is switched and its
 * mesh shown. While ObjectsScript.ChargesMax(0) is above zero, each pass takes the first
 * blue-tagged drawn object, spends a charge, plays the arm stab, fires a creation projectile from
 * the pen toward that object and destroys it. When the charges run out and the player is still
 * alive, the water is switched again, its kill areas are disabled and control is held off for two
 * seconds before the corkboard transition starts. ResetPuzzle stops the sequence and puts the
 * water back hidden, with live kill areas and not open.
 */
using System.Collections;
using UnityEngine;

public class CreatorFightIce : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public SwitchableDoor water;
    public CreatorFightCorkboardTransition creatorFightCorkboardTransition;
    public SicknessEvent voiceline;

    Bounds triggerBounds;
    bool isDoneTrigger;
    bool isDone;
    bool voicelinePlayed;

    void Start()
    {
        // Bounds takes a center and a full size, so triggerDimensions is the whole box, centred at
        // the given offset from this object.
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        water.GetComponentInChildren<MeshRenderer>().enabled = false;
    }

    void Update()
    {
        if (!isDoneTrigger)
        {
            if (triggerBounds.Contains(Samuel.samuelTran.position))
            {
                // Set before the coroutine starts so Update launches the fight only once;
                // ResetPuzzle(false) rearms it.
                isDoneTrigger = true;
                StartCoroutine(StartFight());
            }
        }
    }

    IEnumerator StartFight()
    {
        water.OnSwitch(null);
        water.GetComponentInChildren<MeshRenderer>().enabled = true;


        while (ObjectsScript.objectsScript.ChargesMax(0) > 0)
        {
            for (int i = 0; i < DrawnObjects.drawnObjects.transform.childCount; i++)
            {
                if (ObjectsScript.IsBlue(DrawnObjects.drawnObjects.transform.GetChild(i).tag))
                {
                    var blueGO = DrawnObjects.drawnObjects.transform.GetChild(i).gameObject;
                    blueGO.tag = "Untagged";

                    yield return new WaitForSeconds(1f);

                    if (!voicelinePlayed)
                    {
                        voicelinePlayed = true;
                        voiceline.OnSwitch(null);
                    }

                    ObjectsScript.objectsScript.RemoveCharge(0);

                    CreatorArms.Stab();
                    yield return new WaitForSeconds(0.6f);

                    Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;
                    // Casting away from the camera starts the projectile on the first surface
                    // behind the pen; with no hit it starts at the pen itself.
                    Vector3 raycastDirection = -CameraFollow.TowardsCamera(inkStartPosition);

                    RaycastHit hit;
                    if (Physics.Raycast(inkStartPosition, raycastDirection, out hit))
                    {
                        inkStartPosition = hit.point;
                    }

                    GameObject projectile = Instantiate(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
                    projectile.GetComponent<ObjectCreationProjectile>().Setup(blueGO.transform.position, inkStartPosition, 0f, false, 0);

                    Destroy(blueGO);

                    // The two-second pause is skipped after the last charge, so the end sequence
                    // follows straight away.
                    if (ObjectsScript.objectsScript.ChargesMax(0) > 0)
                    {
                        yield return new WaitForSeconds(2f);
                    }

                    // Only one object is handled per pass; the child list is scanned again from
                    // the start on the next pass.
                    break;
                }
            }

            // Yielding each pass keeps a wait with no blue objects from blocking the frame while
            // charges remain.
            yield return null;
        }

        // If the player died during the fight, stop here and leave the state for ResetPuzzle.
        if (!Samuel.isAlive)
        {
            yield break;
        }

        water.OnSwitch(null);

        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);

        KillArea[] killAreas = water.GetComponentsInChildren<KillArea>();
        foreach (KillArea k in killAreas)
        {
            k.enabled = false;
        }

        // Control and drawing are turned off every frame for two seconds, so they stay off for the
        // whole wait and not just at its start.
        for (float t = 0f; t < 2f; t += Time.deltaTime)
        {
            Samuel.samuelController.CanControl(false);    
            Samuel.samuelController.CanDraw(false);
            yield return null;
        }

        if (!Samuel.isAlive)
        {
            yield break;
        }

        isDone = true;
        creatorFightCorkboardTransition.StartTransition();
    }

    /// <summary>
    /// true marks the fight finished and keeps the trigger from firing again; false rearms the
    /// trigger and the fight.
    /// </summary>
    public void ResetPuzzle(bool newIsDone)
    {
        isDone = newIsDone;
        isDoneTrigger = newIsDone;

        StopAllCoroutines();

        water.GetComponentInChildren<MeshRenderer>().enabled = false;

        KillArea[] killAreas = water.GetComponentsInChildren<KillArea>();
        foreach (KillArea k in killAreas)
        {
            k.enabled = true;
        }

        // The door is switched only when IsOpen is true, so a door that is already closed is left
        // as it is.
        if (water.IsOpen())
        {
            water.OnSwitch(null);
        }
    }

    public bool IsDone()
    {
        return isDone;
    }
}
