/*
 * Keeps achievement counters and five surfboard flags in a static record. Load substitutes an
 * empty record when none is stored.
 */
using UnityEngine;

public class RememberAchievements : Remember
{
    public static SaveLoadData achievementsData;
    private static RememberAchievements rememberAchievements;

    private void Awake()
    {
        rememberAchievements = this;
    }

    public override void Save()
    {
        SaveObject(achievementsData);
    }

    public override void Load()
    {
        achievementsData = LoadObject<SaveLoadData>();

        if (achievementsData == null)
            achievementsData = new SaveLoadData();
    }

    public class SaveLoadData
    {
        public int waterSlideCount;
        public int drownCount;
        public int iceRampCount;
        public bool[] surfboardUsed = new bool[5];
    }

    /// <summary>
    /// Uses the instance captured in Awake to store the record, then has Game.SaveGame write it
    /// out.
    /// </summary>
    public static void SaveData()
    {
        rememberAchievements.Save();
        Game.SaveGame();
    }
}
