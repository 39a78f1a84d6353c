/*
 * Plays the underground opening cutscene if Samuel starts within five units of this object;
 * otherwise it only lets the glowstone snap on. During the cutscene, Samuel is hidden and locked
 * and the checkpoint is saved. The Animator plays while the real glowstone copies a dummy's
 * position each frame. Two side coroutines script the monster's speed and start two music events
 * on fixed delays. After animationDuration, Samuel and Buddy are placed at their dummy markers,
 * the dummies are hidden, the glowstone is saved and isDone is set. The checkpoint overrides read
 * and restore that flag.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;

public class UndergroundStart : RememberIsDone
{
    public float animationDuration;
    public float changeMonsterSpeedDelay;
    public float changeMonsterSpeedDelay2;
    public Transform dummySamuelMainTransform;
    public Transform dummyBuddyMainTransform;
    public GameObject[] dummyObjects;
    public GameObject glowstone;
    public GameObject dummyGlowstone;

    public UndergroundMonster monster;

    public CheckpointCherryTree checkpointCherryTree;

    public StudioEventEmitter eventEmitter;
    public StudioEventEmitter eventEmitter2;

    private bool isMovingGlowstone;
    private bool isDone;
    private float oldMonsterSpeed;

    void Start()
    {
        // The inspector speed is kept so ChangeMonsterSpeed can restore it at the end.
        oldMonsterSpeed = monster.speed;
        StartCoroutine(PlayCutscene());
    }

    void Update()
    {
        if (isMovingGlowstone)
        {
            glowstone.transform.position = dummyGlowstone.transform.position;
        }
    }

    IEnumerator PlayCutscene()
    {
        yield return new WaitForSeconds(0.1f);
        if (Vector3.Distance(Samuel.samuelTran.position, transform.position) > 5)
        {
            glowstone.GetComponent<SnapOnGlowstone>().canSnapOn = true;
            yield break;
        }

        Samuel.SetSamuelVisible(false);
        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);
        // Samuel is hidden and locked before this wait, so he stays inactive while the menu is
        // paused.
        while (InkedUIMenu.IsPaused())
        {
            yield return null;
        }

        checkpointCherryTree.CherrySave();
        InkedUI.ToggleCutsceneFade(true);
        InkedUI.SetCanRestartCheckpoint(false);
        DrawnObjects.DeleteAllObjects();
        // Clearing the cancel trigger first means a cancel set earlier is not still pending when
        // the start trigger is set.
        GetComponent<Animator>().ResetTrigger("CancelAct2UndergroundStart");
        GetComponent<Animator>().SetTrigger("Act2UndergroundStart");
        isMovingGlowstone = true;
        StartCoroutine(ChangeMonsterSpeed());
        StartCoroutine(PlayMusic());

        // As in the other cutscenes, CutsceneIdle is called half a second before Samuel is shown;
        // the two waits add up to animationDuration.
        yield return new WaitForSeconds(animationDuration-0.5f);
        isMovingGlowstone = false;
        Samuel.CutsceneIdle();

        yield return new WaitForSeconds(0.5f);
        Samuel.SetSamuelVisible(true);
        Samuel.samuelController.CanControl(true);
        InkedUI.ToggleCutsceneFade(false);
        InkedUI.SetCanRestartCheckpoint(true);
        Samuel.samuelController.CanDraw(true);
        Samuel.samuelTran.position = dummySamuelMainTransform.position + 0.5284396f*Vector3.down;
        Samuel.samuelTran.rotation = dummySamuelMainTransform.rotation;
        Buddy.buddyTran.position = dummyBuddyMainTransform.position + 0.1958f*Vector3.down;
        Buddy.buddyTran.rotation = dummyBuddyMainTransform.rotation;
        foreach (GameObject go in dummyObjects)
        {
            go.SetActive(false);
        }
        
        glowstone.GetComponent<SnapOnGlowstone>().canSnapOn = true;
        glowstone.GetComponent<StudioEventEmitter>().SetParameter("Fade out", 0);
        glowstone.GetComponent<RememberTransform>().Save();

        SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_PROGRESSION_5);
        isDone = true;
    }

    IEnumerator ChangeMonsterSpeed()
    {
        // Monster speed goes to 1, then 3 after changeMonsterSpeedDelay, then 0 with a slower
        // animator for two seconds. It then goes back to 3, and after another
        // changeMonsterSpeedDelay2 returns to the saved speed with animator override 0.
        monster.OverrideAnimatorSpeed(0.3f);
        monster.speed = 1;
        yield return new WaitForSeconds(changeMonsterSpeedDelay);
        monster.speed = 3;
        yield return new WaitForSeconds(changeMonsterSpeedDelay2);
        monster.speed = 0;
        monster.OverrideAnimatorSpeed(0.05f);
        // long wait
        yield return new WaitForSeconds(2f);

        monster.speed = 3;
        monster.OverrideAnimatorSpeed(0.3f);
        yield return new WaitForSeconds(changeMonsterSpeedDelay2);
        monster.speed = oldMonsterSpeed;
        monster.OverrideAnimatorSpeed(0);
    }

    IEnumerator PlayMusic()
    {
        // The first event plays 4 seconds into the cutscene and the second 18.5 seconds in,
        // counting both waits.
        yield return new WaitForSeconds(4);
        eventEmitter.Play();
        yield return new WaitForSeconds(14.5f);
        eventEmitter2.Play();
    }

    public override bool IsDone()
    {
        return isDone;
    }

    public override void OnCheckpointLoad(bool newIsDone)
    {
        isDone = newIsDone;
    }
}
