/*
 * Unlocks one achievement the first time Samuel enters a box placed relative to this object. A
 * coroutine polls every frame until he is inside, unlocks the achievement once, and then ends.
 */
using System.Collections;
using UnityEngine;

public class AchievementArea : MonoBehaviour
{
    [Tooltip("Position of the trigger area relative to the object.")]
    public Vector3 triggerPosition;
    [Tooltip("Dimensions of the trigger area.")]
    public Vector3 triggerDimensions = new Vector3(10f, 2f, 10f);
    [Tooltip("Achievement unlocked when Samuel enters the trigger area.")]
    public InkedAchievement achievement;

    private Bounds triggerBounds;

    private void Start()
    {
        // The box is fixed at Start, so it does not follow the object afterwards.
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);

        StartCoroutine(CheckTrigger());
    }

    private IEnumerator CheckTrigger()
    {
        while (!triggerBounds.Contains(Samuel.samuelTran.position))
        {
            yield return null;
        }

        // Reached only once per Start, because the coroutine ends right after this call.
        SteamStatsAndAchievements.UnlockAchievement(achievement);
    }
}
