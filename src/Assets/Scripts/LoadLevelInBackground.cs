/*
 * Moves to the next scene in the game's fixed order once the player reaches a box placed around
 * this object. Start places the trigger boxes relative to the transform. It also works out the
 * next scene from the active scene's position in inkedSceneNames. CheckTrigger then checks every
 * frame until the trigger is active and Samuel stands inside the switch box. It can close the eyes
 * first, then loads the scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadLevelInBackground : MonoBehaviour
{
    public Vector3 startLoadingTriggerDimensions = new Vector3(50, 10, 50);
    public bool isTriggerActive = true;

    public bool useBlink = true;
    public float blinkDuration = 0.2f;

    [HideInInspector]
    public Vector3 startLoadingTriggerPosition = new Vector3();
    [HideInInspector]
    public Vector3 switchSceneTriggerPosition = new Vector3();
    public Vector3 switchSceneTriggerDimensions = new Vector3(3, 3, 3);

    [HideInInspector]
    public InkedScene nextScene;

    /// <summary>
    /// Keep these members in the same order as inkedSceneNames, because a scene is looked up by
    /// casting its member to an array index.
    /// </summary>
    public enum InkedScene
    {
        Prologue,

        Act1Ssg,
        Act1Pillars,
        Act1Water,
        Act1Gauntlet,

        Act2Underground,
        Act2Swamp,
        Act2DesertPt1,
        Act2DesertPt2,
        Act2Frostland,

        CreatorFight2_2dSection,

        Act3Shortcut,
        Act3Factory,

        CreatorFight3,

        End,
    }

    public static string[] inkedSceneNames =
    {
        "act1_1_prologue_v4",
        "act1_2_ssg_v4",
        "act1_3_pillars_v4",
        "act1_4_water_v4",
        "act1_5_gauntlet_v4",

        "act2_6_underground_v4",
        "act2_7_swamp_v4",
        "act2_8_desert_pt1_v4",
        "act2_9_desert_pt2_v4",
        "act2_10_frostland_v4",

        "act2_11_creatorFight2_2dSection",

        "act3_12_shortcut_v3",
        "act3_13_factory_v4",

        "act3_14_final_fight_v2",

        "Loading",
    };

    private Bounds startLoadingTriggerBounds;
    private Bounds switchSceneTriggerBounds;

    void Start()
    {
        startLoadingTriggerBounds = new Bounds(transform.position + startLoadingTriggerPosition, startLoadingTriggerDimensions);
        switchSceneTriggerBounds = new Bounds(transform.position + switchSceneTriggerPosition, switchSceneTriggerDimensions);
        // The active scene act1_2_ssg_v4 sits at index 1, which gives 2, Act1Pillars. A scene not
        // in the list gives IndexOf -1, so nextScene becomes 0, Prologue.
        nextScene = (InkedScene)(System.Array.IndexOf(inkedSceneNames, SceneManager.GetActiveScene().name) + 1);

        StartCoroutine(CheckTrigger());

        if (startLoadingTriggerBounds.Contains(Vector3.zero))
        {
        }
    }

    IEnumerator CheckTrigger()
    {
        while (!isTriggerActive)
        {
            yield return null;
        }

        // isTriggerActive is checked again here, so DeactivateTrigger can still hold back the
        // switch after the first wait is over.
        while (!isTriggerActive || !(switchSceneTriggerBounds.Contains(Samuel.samuelTran.position)))
        {
            yield return null;
        }

        if (useBlink)
        {
            EyeBlink.CloseEyes(blinkDuration);
            // The load waits 0.1 s longer than the blink, so the eyes are fully closed when the
            // scene is replaced.
            yield return new WaitForSeconds(blinkDuration + 0.1f);
        }

        SceneManager.LoadScene(inkedSceneNames[(int)nextScene]);
    }

    public void ActivateTrigger()
    {
        isTriggerActive = true;
    }

    public void DeactivateTrigger()
    {
        isTriggerActive = false;
    }
}
