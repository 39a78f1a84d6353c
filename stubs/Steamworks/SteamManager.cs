// Stand-in for Steamworks.NET's SteamManager helper script (global namespace, not the game's):
// a singleton MonoBehaviour, made on first use as the helper does, that starts the Steam API in
// Awake (Initialized is what SteamAPI.Init() answered), keeps itself across scene loads, runs
// the Steam callbacks in its Update and shuts the API down when destroyed.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;

    private bool m_bInitialized;

    private static SteamManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                return new GameObject("SteamManager").AddComponent<SteamManager>();
            }
            return s_instance;
        }
    }

    public static bool Initialized
    {
        get { return Instance.m_bInitialized; }
    }

    private void Awake()
    {
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;

        // Kept across scene loads, as the helper is.
        DontDestroyOnLoad(gameObject);

        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized)
        {
            Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation for more information.", this);
        }
    }

    private void OnDestroy()
    {
        if (s_instance != this)
        {
            return;
        }
        s_instance = null;
        if (!m_bInitialized)
        {
            return;
        }
        SteamAPI.Shutdown();
    }

    private void Update()
    {
        if (!m_bInitialized)
        {
            return;
        }
        SteamAPI.RunCallbacks();
    }
}
