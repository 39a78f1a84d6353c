/*
 * Lets Samuel take pills at a dispenser. While he stands in the trigger box an interact icon
 * shows, and pressing interact starts a five-second sickness and turns on low gravity. When the
 * sickness ends, an achievement unlocks and every pill child flies off with random upward and
 * rightward velocity and spin. A separate chapter-skip box, checked each frame in Update, goes
 * straight to the end state without the sickness or achievement by stopping the coroutine. isDone
 * guards the skip and is reported by IsDone; ResetPuzzle only re-enables low gravity when restored
 * as done.
 */
using System.Collections;
using UnityEngine;

public class PillDispensery : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public LowGravityArea lowGravityArea;
    public GameObject pillsParent;

    [Header("Chapter skip")]
    public Vector3 chapterSkipTriggerPosition;
    public Vector3 chapterSkipTriggerDimensions;

    private Bounds triggerBounds;

    private GameObject interactIconGO;
    private InteractIcon interactIcon;

    private bool isDone;
    private Bounds chapterSkipBounds;

    void Start()
    {
        triggerBounds = new Bounds(transform.position+triggerPosition, triggerDimensions);
        // The icon floats one unit above the dispenser and keeps the prefab's own rotation.
        interactIconGO = Instantiate(InkedPrefabs.inkedPrefabs.interactIconPrefab, transform.position + new Vector3(0, 1, 0), InkedPrefabs.inkedPrefabs.interactIconPrefab.transform.rotation);
        interactIcon = interactIconGO.GetComponent<InteractIcon>();
        chapterSkipBounds = new Bounds(transform.position+chapterSkipTriggerPosition, chapterSkipTriggerDimensions);
        StartCoroutine(CheckTrigger());
    }

    void Update()
    {
        if (!isDone && chapterSkipBounds.Contains(Samuel.samuelTran.position))
        {
            isDone = true;
            // Stopping all coroutines ends CheckTrigger, so interact can no longer start the
            // sickness and its delayed pill release after the skip.
            StopAllCoroutines();
            lowGravityArea.isAreaActive = true;
            for (int i=0; i<pillsParent.transform.childCount; i++)
            {
                pillsParent.transform.GetChild(i).GetComponent<Rigidbody>().isKinematic = false;
                // Each pill gets 0.5 to 1 upward speed, 0.5 to 1.4 rightward speed and spin of
                // magnitude 5 about a random axis.
                pillsParent.transform.GetChild(i).GetComponent<Rigidbody>().velocity = Vector3.up*Random.Range(0.5f,1f) + Vector3.right*Random.Range(0.5f,1.4f);
                pillsParent.transform.GetChild(i).GetComponent<Rigidbody>().angularVelocity = 5*Random.onUnitSphere;
            }
        }
    }

    IEnumerator CheckTrigger()
    {
        while (true)
        {
            if (triggerBounds.Contains(Samuel.samuelTran.position))
            {
                interactIcon.EnableIcon(true);
                if (InkedInput.InteractButtonDown())
                {
                    InkedInput.interactedThisFrame = true;
                    interactIcon.EnableIcon(false);
                    CreatorSickness.StartSickness(5);
                    lowGravityArea.isAreaActive = true;

                    // The pill release waits out the same five seconds passed to the sickness
                    // above.
                    yield return new WaitForSeconds(5);

                    SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_PROGRESSION_14);
                    for (int i=0; i<pillsParent.transform.childCount; i++)
                    {
                        pillsParent.transform.GetChild(i).GetComponent<Rigidbody>().isKinematic = false;
                        pillsParent.transform.GetChild(i).GetComponent<Rigidbody>().velocity = Vector3.up*Random.Range(0.5f,1f) + Vector3.right*Random.Range(0.5f,1.4f);
                        pillsParent.transform.GetChild(i).GetComponent<Rigidbody>().angularVelocity = 5*Random.onUnitSphere;
                    }
                    isDone = true;
                    break;
                }
            }
            else
            {
                interactIcon.EnableIcon(false);
            }
            yield return null;
        }
    }

    public bool IsDone()
    {
        return isDone;
    }

    public void ResetPuzzle(bool newIsDone)
    {
        if (newIsDone)
        {
            lowGravityArea.isAreaActive = true;
        }
    }
}
