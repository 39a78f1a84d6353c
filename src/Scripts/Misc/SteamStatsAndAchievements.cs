using UnityEngine;

/// <summary>
/// Requests the user's stats from Steam once it is up, keeps the local achievement list in step
/// with Steam, and sends unlocks from a later Update.
/// </summary>
public class SteamStatsAndAchievements : MonoBehaviour
{
    // Our GameID
    private Steamworks.CGameID m_GameID;

    // Did we get the stats from Steam?
    private bool m_bRequestedStats;
    /// <summary>
    /// Set only by a successful stats callback for this app; storing waits until then.
    /// </summary>
    private bool m_bStatsValid;

    // Should we store stats this frame?
    private bool m_bStoreStats;
    /// <summary>
    /// The callbacks are held in fields so their registrations live as long as this component.
    /// </summary>
    protected Steamworks.Callback<Steamworks.UserStatsReceived_t> m_UserStatsReceived;
    protected Steamworks.Callback<Steamworks.UserStatsStored_t> m_UserStatsStored;
    protected Steamworks.Callback<Steamworks.UserAchievementStored_t> m_UserAchievementStored;

    private class Achievement_t
    {
        public InkedAchievement m_eAchievementID;
        public string m_strName;
        public string m_strDescription;
        public bool m_bAchieved;

        /// <summary>
        /// Creates an Achievement. You must also mirror the data provided here in https://partner.steamgames.com/apps/achievements/yourappid
        /// </summary>
        /// <param name="achievementID">The "API Name Progress Stat" used to uniquely identify the achievement.</param>
        /// <param name="name">The "Display Name" that will be shown to players in game and on the Steam Community.</param>
        /// <param name="desc">The "Description" that will be shown to players in game and on the Steam Community.</param>
        public Achievement_t(InkedAchievement achievementID, string name, string desc)
        {
            m_eAchievementID = achievementID;
            m_strName = name;
            m_strDescription = desc;
            m_bAchieved = false;
        }
    }

    /// <summary>
    /// Static unlock calls go to the last instance that ran Awake.
    /// </summary>
    private static SteamStatsAndAchievements steamStatsAndAchievements;

    /// <summary>
    /// Each enum name, through ToString, is the Steam API name, so it must match an achievement
    /// registered for the app. The names and descriptions here are replaced by Steam's once stats
    /// arrive.
    /// </summary>
    private Achievement_t[] m_Achievements = new Achievement_t[] {
        new Achievement_t(InkedAchievement.ACH_PROGRESSION_1, "Betrayal", "Who is your friend?"),
        new Achievement_t(InkedAchievement.ACH_PROGRESSION_2, "Only simple things", "Dwell here"),
        new Achievement_t(InkedAchievement.ACH_PROGRESSION_3, "The plot complexes", "And so does the world"),
        new Achievement_t(InkedAchievement.ACH_PROGRESSION_4, "Rescue", "Reach Love"),
        new Achievement_t(InkedAchievement.ACH_PROGRESSION_5, "Getting back up", "When life hits you"),
        new Achievement_t(InkedAchievement.ACH_PROGRESSION_6, "Out of the dark", "You made it!"),
        new Achievement_t(InkedAchievement.ACH_PROGRESSION_7, "Croc Hunter", "The hunter becomes the prey"),
        new Achievement_t(InkedAchievement.ACH_PROGRESSION_8, "Jailbird", "Don’t do the crime if you can’t do the time"),
        new Achievement_t(InkedAchievement.ACH_PROGRESSION_9, "Cowboy", "The last spirit of the west"),
        new Achievement_t(InkedAchievement.ACH_PROGRESSION_10, "Yeti on the Summit", "Reach the mountain summit"),
        new Achievement_t(InkedAchievement.ACH_PROGRESSION_11, "A change of perspective", "Makes all the difference"),
        new Achievement_t(InkedAchievement.ACH_PROGRESSION_12, "Power play", "The one he didn’t want you to have"),
        new Achievement_t(InkedAchievement.ACH_PROGRESSION_13, "Behind the scenes", "See the truth of your world"),
        new Achievement_t(InkedAchievement.ACH_PROGRESSION_14, "Popping pills", "Maybe you had too much"),
        new Achievement_t(InkedAchievement.ACH_PROGRESSION_15, "Predestination", "Was it all for nothing?"),
        new Achievement_t(InkedAchievement.ACH_ENDING_1, "Where all journeys end", "You asked for this"),
        new Achievement_t(InkedAchievement.ACH_ENDING_2, "Bushido", "You desired this"),
        new Achievement_t(InkedAchievement.ACH_ENDING_3, "Everybody deserves happiness", "You fought for this"),
        new Achievement_t(InkedAchievement.ACH_BIRDS_1, "Bird Liberator", "Release some of your feathery friends"),
        new Achievement_t(InkedAchievement.ACH_BIRDS_2, "Avid Birdwatcher", "Release half of your feathery friends"),
        new Achievement_t(InkedAchievement.ACH_BIRDS_3, "Ornithologist", "Release all your feathery friends"),
        new Achievement_t(InkedAchievement.ACH_INKEDU, "InkedU 720p English Sub", "For your eyes only"),
        new Achievement_t(InkedAchievement.ACH_SKILL_1, "Surfer dude", "Ride the wave"),
        new Achievement_t(InkedAchievement.ACH_SKILL_2, "Pillar professional", "You really love flying... and falling"),
        new Achievement_t(InkedAchievement.ACH_SKILL_3, "Waterpark", "Splash some water in your face"),
        new Achievement_t(InkedAchievement.ACH_SKILL_4, "Adept swimmer", "You really are"),
        new Achievement_t(InkedAchievement.ACH_SKILL_5, "Snow day", "Make the most of it")
        };

    private void Awake()
    {
        steamStatsAndAchievements = this;
    }

    private void OnEnable()
    {
        if (!SteamManager.Initialized) {
            return;
        }

        // Runs on every enable, clearing the request and valid flags, so stats are requested again
        // after re-enabling.
        m_GameID = new Steamworks.CGameID(Steamworks.SteamUtils.GetAppID());
        m_UserStatsReceived = Steamworks.Callback<Steamworks.UserStatsReceived_t>.Create(OnUserStatsReceived);
        m_UserStatsStored = Steamworks.Callback<Steamworks.UserStatsStored_t>.Create(OnUserStatsStored);
        m_UserAchievementStored = Steamworks.Callback<Steamworks.UserAchievementStored_t>.Create(OnAchievementStored);

        m_bRequestedStats = false;
        m_bStatsValid = false;
    }

    private void Update()
    {
        if (!SteamManager.Initialized) {
            return;
        }

        // Get info from Steam
        if (!m_bRequestedStats)
        {
            // Is Steam Loaded? if no, can't get stats, done
            if (!SteamManager.Initialized)
            {
                m_bRequestedStats = true;
                return;
            }

            // If yes, request our info
            bool bSuccess = Steamworks.SteamUserStats.RequestCurrentStats();
            // A failed request leaves the flag false, so it is retried next frame.
            m_bRequestedStats = bSuccess;
        }

        // Nothing is stored until Steam's stats have arrived.
        if (!m_bStatsValid)
            return;
        
        // Store stats in the Steam database if necessary
        if (m_bStoreStats)
        {
            // already set any achievements in UnlockAchievement
            bool bSuccess = Steamworks.SteamUserStats.StoreStats();
            // A failed store keeps the flag set, so it is retried next frame.
            m_bStoreStats = !bSuccess;
        }
    }

    /// <summary>
    /// SetAchievement changes only the local copy; the StoreStats call in Update sends it.
    /// </summary>
    private void UnlockAchievement(Achievement_t achievement)
    {
        achievement.m_bAchieved = true;

        // mark it down
        Steamworks.SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString());

        // Store stats end of frame
        m_bStoreStats = true;
    }

    /// <summary>
    /// Does nothing without Steam. Only the first matching entry is unlocked, and an ID missing
    /// from the list is ignored.
    /// </summary>
    public static void UnlockAchievement(InkedAchievement achievement)
    {
        if (!SteamManager.Initialized) {
            return;
        }

        foreach (Achievement_t steamAchievement in steamStatsAndAchievements.m_Achievements) {
            if (steamAchievement.m_eAchievementID == achievement) {
                steamStatsAndAchievements.UnlockAchievement(steamAchievement);
                break;
            }
        }
    }

    /// <summary>
    /// We have stats data from Steam. It is authoritative, so update our data with those results now.
    /// </summary>
    /// <param name="pCallback"></param>
    private void OnUserStatsReceived(Steamworks.UserStatsReceived_t pCallback)
    {
        if (!SteamManager.Initialized) {
            return;
        }

        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (Steamworks.EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("Received stats and achievements from Steam\n");

                // Set before the loop, so storing can begin even when some achievements fail to
                // load.
                m_bStatsValid = true;

                // load achievements
                foreach (Achievement_t ach in m_Achievements)
                {
					// The out argument writes the unlocked state straight into the entry. When the
					// call fails, the local name and description stay as defined above.
					bool ret = Steamworks.SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved);
                    if (ret)
                    {
						ach.m_strName = Steamworks.SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "name");
						ach.m_strDescription = Steamworks.SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "desc");
                    }
                    else
                    {
                        Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.m_eAchievementID + "\nIs it registered in the Steam Partner site?");
                    }
                }
            }
            else
            {
                Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private void OnUserStatsStored(Steamworks.UserStatsStored_t pCallback)
    {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (Steamworks.EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("StoreStats - success");
            }
            else if (Steamworks.EResult.k_EResultInvalidParam == pCallback.m_eResult)
            {
                // One or more stats we set broke a constraint. They've been reverted,
                // and we should re-iterate the values now to keep in sync.
                Debug.Log("StoreStats - some failed to validate");
                // Fake up a callback here so that we re-load the values.
                Steamworks.UserStatsReceived_t callback = new Steamworks.UserStatsReceived_t();
                // Calling the handler directly re-reads every achievement from the stats Steam
                // already holds.
                callback.m_eResult = Steamworks.EResult.k_EResultOK;
                callback.m_nGameID = (ulong)m_GameID;
                OnUserStatsReceived(callback);
            }
            else
            {
                Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private void OnAchievementStored(Steamworks.UserAchievementStored_t pCallback)
    {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            // A maximum progress of 0 means a full unlock; any other value is a progress report.
            if (0 == pCallback.m_nMaxProgress)
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
            }
            else
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }
}
