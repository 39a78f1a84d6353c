// Stand-in for Steamworks.NET (the Steam client API): the Steam client is not running, so
// RestartAppIfNecessary always answers true (the game was not launched through Steam), Init()
// fails and every call fails as it would without a client (false, empty, default). A test may
// set SteamAPI.clientRunning; then Init() succeeds, user stats keep achievements in memory,
// calls raise their callbacks and RunCallbacks() delivers them to the handlers made with
// Callback<T>.Create. The store overlay only records what was asked; nothing is bought.
// Everything is cleared on Engine.Reset().
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public struct AppId_t
    {
        internal uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public static explicit operator AppId_t(uint value) { return new AppId_t(value); }

        public override string ToString() { return m_AppId.ToString(); }
    }

    public struct CGameID
    {
        private ulong m_GameID;

        // An application's game id is its app id (type "app", no mod).
        public CGameID(AppId_t nAppID)
        {
            m_GameID = nAppID.m_AppId;
        }

        public static explicit operator ulong(CGameID that) { return that.m_GameID; }

        public override string ToString() { return m_GameID.ToString(); }
    }

    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultInvalidParam = 8
    }

    public enum EOverlayToStoreFlag
    {
        k_EOverlayToStoreFlag_AddToCartAndShow = 2
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    // A handler of one kind of callback, registered from Create until the host resets.
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate func;

        private Callback(DispatchDelegate func)
        {
            this.func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>(func);
            SteamAPI.handlers.Add(callback);
            return callback;
        }

        internal void Dispatch(T param)
        {
            func?.Invoke(param);
        }
    }

    public static class SteamAPI
    {
        // Test-facing: whether the Steam client is running (false as the host starts and after a
        // reset). Only a test's own call sets it.
        public static bool clientRunning;

        // The app id the client runs the game as: Valve's test app (Spacewar), since the game's own
        // id is only a placeholder (0) in its scripts.
        internal const uint appId = 480;

        internal static bool initialized;
        internal static readonly List<object> handlers = new List<object>();
        private static readonly Queue<Action> pending = new Queue<Action>();

        static SteamAPI()
        {
            Engine.onReset += () =>
            {
                clientRunning = false;
                initialized = false;
                handlers.Clear();
                pending.Clear();
                SteamUserStats.Clear();
                SteamFriends.storeRequests.Clear();
            };
        }

        // Whether the API is usable: initialized, with the client still running.
        internal static bool available { get { return initialized && clientRunning; } }

        // The game was not launched through Steam, so Steam would relaunch it: always true.
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            return true;
        }

        public static bool Init()
        {
            initialized = clientRunning;
            return initialized;
        }

        internal static void Shutdown()
        {
            initialized = false;
        }

        // Delivers the callbacks raised since the last call to every handler of their kind.
        public static void RunCallbacks()
        {
            if (!available)
            {
                return;
            }
            int count = pending.Count;
            for (int i = 0; i < count; i++)
            {
                pending.Dequeue()();
            }
        }

        internal static void Post<T>(T param)
        {
            pending.Enqueue(() =>
            {
                foreach (object handler in handlers.ToArray())
                {
                    if (handler is Callback<T> callback)
                    {
                        callback.Dispatch(param);
                    }
                }
            });
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return SteamAPI.available ? new AppId_t(SteamAPI.appId) : new AppId_t(0);
        }
    }

    public static class SteamApps
    {
        public static string GetCurrentGameLanguage()
        {
            return SteamAPI.available ? "english" : string.Empty;
        }
    }

    public static class SteamFriends
    {
        // Test-facing: the store pages the game asked the overlay to show, in order.
        public static readonly List<KeyValuePair<AppId_t, EOverlayToStoreFlag>> storeRequests = new List<KeyValuePair<AppId_t, EOverlayToStoreFlag>>();

        public static string GetPersonaName()
        {
            return SteamAPI.available ? "Player" : string.Empty;
        }

        // Opens the overlay on the store page: recorded, and the overlay reports itself active.
        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag)
        {
            if (!SteamAPI.available)
            {
                return;
            }
            storeRequests.Add(new KeyValuePair<AppId_t, EOverlayToStoreFlag>(nAppID, eFlag));
            SteamAPI.Post(new GameOverlayActivated_t { m_bActive = 1 });
        }
    }

    public static class SteamUserStats
    {
        // The user's achievements by API name, and those set since the last StoreStats.
        private static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
        private static readonly List<string> unstored = new List<string>();

        internal static void Clear()
        {
            achievements.Clear();
            unstored.Clear();
        }

        private static ulong GameID() { return (ulong)new CGameID(SteamUtils.GetAppID()); }

        public static bool RequestCurrentStats()
        {
            if (!SteamAPI.available)
            {
                return false;
            }
            SteamAPI.Post(new UserStatsReceived_t { m_nGameID = GameID(), m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (!SteamAPI.available || pchName == null)
            {
                return false;
            }
            achievements.TryGetValue(pchName, out pbAchieved);
            return true;
        }

        // No achievement has display data here (it lives on Steam's partner site): empty.
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
        {
            return string.Empty;
        }

        public static bool SetAchievement(string pchName)
        {
            if (!SteamAPI.available || pchName == null)
            {
                return false;
            }
            bool achieved;
            if (!achievements.TryGetValue(pchName, out achieved) || !achieved)
            {
                achievements[pchName] = true;
                unstored.Add(pchName);
            }
            return true;
        }

        // Stores the stats: each newly unlocked achievement, then the stats, report back.
        public static bool StoreStats()
        {
            if (!SteamAPI.available)
            {
                return false;
            }
            ulong gameID = GameID();
            foreach (string name in unstored)
            {
                SteamAPI.Post(new UserAchievementStored_t { m_nGameID = gameID, m_rgchAchievementName = name, m_nCurProgress = 0, m_nMaxProgress = 0 });
            }
            unstored.Clear();
            SteamAPI.Post(new UserStatsStored_t { m_nGameID = gameID, m_eResult = EResult.k_EResultOK });
            return true;
        }
    }
}
