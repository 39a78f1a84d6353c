/*
 * Fires two one-shot events from per-frame checks: entering a box offset from this object calls
 * TempleHandBurn(true) and plays a positional sound, and once the linked burnable object is fully
 * burning, TempleHandBurn(false) is called, a voice line plays and music starts five seconds
 * later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using FMODUnity;

public class CreatorFightBurn : MonoBehaviour
{
    public BurnableObject burnableObject;

    // Trigger
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;

    // MUSIC
    [EventRef]
    public string soundClip = "event:/Inked/General/Creator/Hands/Object paper moving";
    public StudioEventEmitter eventEmitter;
    public SicknessEvent voiceline;

    // Game logic
    bool isDone = false;
    bool isDoneTrigger = false;
    Bounds triggerBounds;

    void Start()
    {
        // Calculate trigger
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
    }

    void Update()
    {
        if (!isDone && burnableObject.IsAllBurning())
        {
            isDone = true;

            CreatorArms.TempleHandBurn(false);

            voiceline.OnSwitch(null);

            StartCoroutine(PlayMusic());
        }

        // The one-second guard ignores the box right after the level loads, even if the player
        // spawns inside it; the flag then keeps it from firing twice.
        if (Time.timeSinceLevelLoad > 1.0f && !isDoneTrigger && triggerBounds.Contains(Samuel.samuelTran.position))
        {
            isDoneTrigger = true;

            CreatorArms.TempleHandBurn(true);
            RuntimeManager.PlayOneShot(soundClip, transform.position);
        }
    }

    // Wait for the voice sound suffix to get finished, then play the music
    System.Collections.IEnumerator PlayMusic()
    {
        yield return new WaitForSeconds(5.0f);

        eventEmitter.Play();
    }
}
