/// <summary>
/// Steam achievements, in the order of SteamStatsAndAchievements' table; the names are the Steam API names.
/// </summary>
public enum InkedAchievement
{
    ACH_PROGRESSION_1,
    ACH_PROGRESSION_2,
    ACH_PROGRESSION_3,
    ACH_PROGRESSION_4,
    ACH_PROGRESSION_5,
    ACH_PROGRESSION_6,
    ACH_PROGRESSION_7,
    ACH_PROGRESSION_8,
    ACH_PROGRESSION_9,
    ACH_PROGRESSION_10,
    ACH_PROGRESSION_11,
    ACH_PROGRESSION_12,
    ACH_PROGRESSION_13,
    ACH_PROGRESSION_14,
    ACH_PROGRESSION_15,
    ACH_ENDING_1,
    ACH_ENDING_2,
    ACH_ENDING_3,
    ACH_BIRDS_1,
    ACH_BIRDS_2,
    ACH_BIRDS_3,
    ACH_INKEDU,
    ACH_SKILL_1,
    ACH_SKILL_2,
    ACH_SKILL_3,
    ACH_SKILL_4,
    ACH_SKILL_5
}
