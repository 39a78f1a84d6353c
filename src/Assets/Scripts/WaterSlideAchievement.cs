/*
 * Counts each pass into and back out of a box by the Samuel transform, saving after every exit and
 * unlocking ACH_SKILL_3 once the count reaches 3.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterSlideAchievement : MonoBehaviour {

	public Vector3 triggerPosition;
	private Bounds triggerBounds;
	public Vector3 triggerDimensions = new Vector3(10, 2, 10);

	void Start () {
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		StartCoroutine (CheckTrigger ());
	}

	private IEnumerator CheckTrigger() {
		while (true) {
			while (!triggerBounds.Contains (Samuel.samuelTran.position)) {
				yield return null;
			}
			// Counting on exit means standing inside adds nothing until Samuel leaves;
			// UnlockAchievement runs again on every later pass.
			while (triggerBounds.Contains (Samuel.samuelTran.position)) {
				yield return null;
			}
			RememberAchievements.achievementsData.waterSlideCount++;
			RememberAchievements.SaveData ();
			if (RememberAchievements.achievementsData.waterSlideCount >= 3) {
				SteamStatsAndAchievements.UnlockAchievement (InkedAchievement.ACH_SKILL_3);
			}
		}
	}
}
