/*
 * Unlocks three progression achievements one second after this object starts. It then unlocks the
 * bird and skill achievements whose saved counters meet their thresholds.
 */
using UnityEngine;
using System.Collections;

public class GauntletStart : MonoBehaviour {

	// Use this for initialization
	void Start () {
        StartCoroutine(UnlockAchievements() );
	}

    IEnumerator UnlockAchievements() {
        yield return new WaitForSeconds(1f);
        SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_PROGRESSION_1);
        SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_PROGRESSION_2);
        SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_PROGRESSION_3);

        // Bird thresholds 5 and 10 are minimums, but the third needs exactly 20. With 12
        // collected, only the first two unlock.
        if (RememberGameState.CollectedPenhens() >= 5) {
            SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_BIRDS_1);
        }
        if (RememberGameState.CollectedPenhens() >= 10) {
            SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_BIRDS_2);
        }
        if (RememberGameState.CollectedPenhens() == 20) {
            SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_BIRDS_3);
        }

        bool areAllUsed = true;
        // An empty surfboard list leaves areAllUsed true, so the achievement still unlocks.
        foreach (bool isUsed in RememberAchievements.achievementsData.surfboardUsed) {
            if (!isUsed) {
                areAllUsed = false;
            }
        }

        if (areAllUsed) {
            SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_SKILL_1);
        }

        if (RememberAchievements.achievementsData.waterSlideCount >= 3) {
            SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_SKILL_3);
        }

        if (RememberAchievements.achievementsData.drownCount >= 15) {
            SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_SKILL_4);
        }

    }

}
