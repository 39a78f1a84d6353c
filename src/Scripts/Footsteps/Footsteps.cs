/*
 * Drives footstep effects from trigger entries. Unless a swamp boat is current, each entry spawns
 * a footprint prefab, may play an FMOD footstep event with surface parameters chosen from the
 * controller's last footstep tag, and may spawn an ink splatter. Start must run first to create
 * the event instance and fetch its parameters. The sound throttle and splatter window use static
 * timestamps, so every Footsteps instance shares one 0.2 s sound limit.
 */
using UnityEngine;

public class Footsteps : MonoBehaviour {

    public GameObject footstep;
    /// <summary>
    /// Set through UpdateLastFootstepSplatterTime. Splatters spawn for five seconds after each
    /// update.
    /// </summary>
    public static float lastFootstepSplatterTime = 0f;
    static float lastFootstepPlay = 0f;
    private enum FootstepEnum
    {
        Ice, Snow, Wood, Glowbridge, Stone, Metal, Plank, Sand, Wet
    }
    /// <summary>
    /// The tag array, the parameter-name array and FootstepEnum share one order, so an index or
    /// enum value addresses the same surface in each, including soundParam.
    /// </summary>
    private string[] footstepTags = {"FootstepIce", "FootstepSnow", "FootstepWood", "FootstepGlowbridge", "FootstepStone", "FootstepMetal", "FootstepPlank", "FootstepSand", "FootstepWet"};
    private string[] footstepSoundParameterName = { "Ice", "Snow", "Wood", "Glowbridge", "Stone", "Metal", "Plank", "Sand", "Wet" };
    [FMODUnity.EventRefAttribute]
    public string footstepClip = "event:/Inked/General/Sam/Footsteps";
    private FMOD.Studio.EventInstance soundEvent;
    private FMOD.Studio.ParameterInstance regularParam;
    private FMOD.Studio.ParameterInstance[] soundParam;

    // Use this for initialization
    void Start () {
        soundEvent = FMODUnity.RuntimeManager.CreateInstance(footstepClip);
        soundEvent.getParameter("Regular", out regularParam);
        // soundParam is filled index for index from the names, so soundParam[i] drives the
        // parameter for footstepTags[i].
        soundParam = new FMOD.Studio.ParameterInstance[footstepSoundParameterName.Length];
        for (int i = 0; i < footstepSoundParameterName.Length; i++)
        {
            soundEvent.getParameter(footstepSoundParameterName[i], out soundParam[i]);
        }
    }

    void OnTriggerEnter(Collider other)
    {

        if (SwampBoatBase.currentSwampBoat != null)
            return;

        // Keeps pitch and yaw but zeroes roll.
        Quaternion orientation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 0);
        Instantiate(footstep, transform.position, orientation);
        if (Time.time - lastFootstepPlay > 0.2f)
        {
            bool foundSurface = false;
            // On a tag match, that surface's parameter is set to 1 and every other one to 0. With
            // no match, "Regular" is set to 1 instead.
            for (int footstepSoundIndex = 0; footstepSoundIndex < footstepTags.Length; footstepSoundIndex++)
            {
                if (footstepTags[footstepSoundIndex] == Samuel.samuelController.LastFootstepTag())
                {
                    foundSurface = true;
                    soundParam[footstepSoundIndex].setValue(1f);
                }
                else
                    soundParam[footstepSoundIndex].setValue(0f);
            }

            if (foundSurface)
            {
                regularParam.setValue(0f);
            }
            else
                regularParam.setValue(1f);

            // None of these tags is in footstepTags, so every surface parameter is already 0 here
            // and these lines blend a mix. For example, grass gives Regular 1 with Sand 0.6.
            if (Samuel.samuelController.LastFootstepTag() == "FootstepDesertRail")
            {
                regularParam.setValue(0f);
                soundParam[(int)FootstepEnum.Sand].setValue(0.5f);
                soundParam[(int)FootstepEnum.Metal].setValue(0.5f);
                soundParam[(int)FootstepEnum.Plank].setValue(1f);
            }
            if (Samuel.samuelController.LastFootstepTag() == "FootstepGrass")
            {
                regularParam.setValue(1f);
                soundParam[(int)FootstepEnum.Sand].setValue(0.6f);
            }
            if (Samuel.samuelController.LastFootstepTag() == "FootstepMud")
            {
                regularParam.setValue(0f);
                soundParam[(int)FootstepEnum.Sand].setValue(0.7f);
                soundParam[(int)FootstepEnum.Wet].setValue(1f);
            }
            
            soundEvent.start();
            lastFootstepPlay = Time.time;
        }

        // Needs more than five seconds of play and a splatter update within the last five seconds.
        // This runs on every trigger, regardless of the sound throttle.
        if (Time.time > 5f && Time.time - lastFootstepSplatterTime < 5f)
            Instantiate(InkedPrefabs.inkedPrefabs.footstepSplatterPrefab, transform.position, InkedPrefabs.inkedPrefabs.footstepSplatterPrefab.transform.rotation);
    }

    public static void UpdateLastFootstepSplatterTime()
    {
        lastFootstepSplatterTime = Time.time;
    }
}
