/*
 * Checkpoint that saves progress, shakes its branches and drops leaves the first time the player
 * comes within triggerRadius, then blows the leaves away with a wind gust. On scene start, the
 * tree whose id matches the saved currentCherryId restores the player, camera, texture and object
 * loadout to this checkpoint's values. Triggering runs CherrySave at once and starts StartSave and
 * Shake. Both coroutines wait delay seconds and then run side by side. Shake reads the leaves
 * array that StartSave fills, and it later undoes the camera zoom and forced walking that
 * StartFalling set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CheckpointCherryTree : MonoBehaviour
{
    /// <summary>
    /// Compared with RememberGameState.gameState.currentCherryId to pick the respawn tree, and
    /// written there by CherrySave.
    /// </summary>
    public int id;
    /// <summary>
    /// Stored as lastVisitedCherry only when it is higher than the saved value.
    /// </summary>
    public int chapterIndex;
    /// <summary>
    /// Loadout applied on respawn; the shape flags and the four charge counts are packed into
    /// arrays for ObjectsScript.LoadObjectsScript.
    /// </summary>
    public bool haveCube;
    public bool haveSphere;
    public bool havePlank;
    public bool haveRamp;
    public bool haveBlower;
    public bool haveTurbine;
    public bool haveFire;
    public int haveBlueCharges;
    public int haveGreenCharges;
    public int haveRedCharges;
    public int haveBlackCharges;

    /// <summary>
    /// Added to the tree's position for both the player and the camera on respawn.
    /// </summary>
    public Vector3 respawnPositionOffset = new Vector3(2, 0, 0);

    public SamMorph.SamTextureType samTextureType;

    public GameObject leaf;

    public Transform[] branchTransform;
    /// <summary>
    /// One leaf burst per entry, each offset from the tree's position; its length times the leaf
    /// count gives the size of leaves.
    /// </summary>
    public Vector3[] spawnCenter;
    public float delay;

    [Space(20)]
    public float triggerRadius = 10;
    public float spawnRadius = 2;

    public float shakeDuration = 3;
    public float shakeSpeed = 100;

    public float windDelay = 6;
    public float windDuration = 2;
    public float windSpeed = 50;

    /// <summary>
    /// Limit in degrees of each branch's swing, measured by the offsetY accumulator in Shake.
    /// </summary>
    public float maxBranchRotationAngle = 5;

    /// <summary>
    /// Passed to integer Random.Range, so the count runs from minLeavesNumber up to maxLeavesNumber
    /// - 1, e.g. 20 to 29.
    /// </summary>
    public int minLeavesNumber = 20;
    public int maxLeavesNumber = 30;

    /// <summary>
    /// Filled by StartSave and read by Shake when the wind blows.
    /// </summary>
    GameObject[] leaves;
    /// <summary>
    /// Set on the first trigger so Update starts the sequence only once per scene load.
    /// </summary>
    bool isDone;

    public bool forceSamWalk;

    [FMODUnity.EventRef]
    public string cherryClip = "event:/Inked/General/Cues/Cherry cue";

    [FMODUnity.EventRef]
    public string cherryWindClip = "event:/Inked/Act 1/Wind/Wind gusts";
    private void Start()
    {
        if (id == RememberGameState.gameState.currentCherryId)
        {
            // don't load into the middle of plattform thingie
            Samuel.samuelTran.position = transform.position + respawnPositionOffset;
            CameraFollow.cameraFollow.transform.position = transform.position + respawnPositionOffset;

            SamMorph.samMorph.SetTex(samTextureType);

            // Slot order is cube, sphere, plank, ramp, blower-or-turbine, fire; slot 4 is set for
            // either one, and haveTurbine is passed separately to tell them apart.
            bool[] shapes = new bool[6];
            // Charge order is blue, green, red, black.
            int[] charges = new int[4];

            shapes[0] = haveCube;
            shapes[1] = haveSphere;
            shapes[2] = havePlank;
            shapes[3] = haveRamp;
            shapes[4] = haveBlower || haveTurbine;
            shapes[5] = haveFire;

            charges[0] = haveBlueCharges;
            charges[1] = haveGreenCharges;
            charges[2] = haveRedCharges;
            charges[3] = haveBlackCharges;

            ObjectsScript.objectsScript.LoadObjectsScript(charges, shapes, haveTurbine);
            ObjectsScript.objectsScript.OnCherryLoad();
        }
    }

    void Update()
    {
        // With the default offset (2,0,0) and triggerRadius 10, a player respawned here is 2 units
        // away, so this tree fires again on the first Update after loading.
        if (!isDone && Vector3.Distance(Samuel.samuelTran.position, transform.position) < triggerRadius)
        {
            isDone = true;
            StartFalling();
            FMODUnity.RuntimeManager.PlayOneShot(cherryClip, transform.position);
        }
    }

    public void StartFalling()
    {
        // ForceWalk(true) is set only when forceSamWalk is on, but Shake calls ForceWalk(false)
        // after the wind delay either way.
        if (forceSamWalk)
        {
            Samuel.samuelController.ForceWalk(true);
        }
        CameraFollow.cameraFollow.SetCameraSize(12f);

        // Shake switches the saving icon off once the branch shaking ends.
        InkedUI.ToggleSavingIcon(true);

        StartCoroutine(StartSave());
        StartCoroutine(Shake());

        CherrySave();
    }

    public void CherrySave()
    {
        // Finds the active scene's index in inkedSceneNames, stopping at the first match. An
        // unmatched name leaves index 0, and the index is cast to InkedScene to store its enum
        // name.
        string currentSceneString = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        int currentSceneInt = 0;
        for (int n = 0; n < LoadLevelInBackground.inkedSceneNames.Length; n++)
        {
            if (currentSceneString == LoadLevelInBackground.inkedSceneNames[n])
            {
                currentSceneInt = n;
                break;
            }
        }
        RememberGameState.gameState.currentSceneName = ((LoadLevelInBackground.InkedScene)currentSceneInt).ToString();
        RememberGameState.gameState.currentCherryId = id;
        // Keeps lastVisitedCherry at the highest chapter reached, so returning to an earlier tree
        // never lowers it.
        if (chapterIndex > RememberGameState.gameState.lastVisitedCherry)
        {
            RememberGameState.gameState.lastVisitedCherry = chapterIndex;
        }
        // Runs only after the state fields above are set, since SaveGlobal saves the global
        // Remember components and then the game.
        InkedSaveLoad.SaveGlobal();

    }

    IEnumerator StartSave()
    {
        yield return new WaitForSeconds(delay);
        int n = Random.Range(minLeavesNumber, maxLeavesNumber);
        int m = spawnCenter.Length;
        // Leaves are stored center by center: leaf i of center j sits at i + j * n. For example,
        // with n = 25 and two centers, leaf 3 of the second center is at index 28.
        leaves = new GameObject[n * m];

        for (int j = 0; j < m; j++)
        {
            for (int i = 0; i < n; i++)
            {
                float xPos = Random.Range(-spawnRadius * 0.5f * (1 + i / n), spawnRadius * 0.5f * (1 + i / n));
                float zPos = Random.Range(-spawnRadius * 0.5f * (1 + i / n), spawnRadius * 0.5f * (1 + i / n));
                // Integer Random.Range gives a whole-degree yaw from 0 to 359, added to the
                // prefab's own rotation.
                float yRot = Random.Range(0, 360);

                Vector3 rot = leaf.transform.rotation.eulerAngles + new Vector3(0, yRot, 0);
                leaves[i + j * n] = Instantiate(leaf, transform.position + spawnCenter[j] + new Vector3(xPos, 0, zPos), Quaternion.Euler(rot));
                leaves[i + j * n].transform.localScale = new Vector3(1, 1, 1) * Random.Range(0.5f, 1f);

                //make the leaf fall
                StartCoroutine(leaves[i + j * n].GetComponent<Leaf>().LeafFall(xPos, 0, zPos));

                // Pauses 0.1 s once per center, halfway through its leaves, so each burst spawns
                // in two halves.
                if (i == n / 2)
                { yield return new WaitForSeconds(0.1f); }
            }
        }
    }

    IEnumerator Shake()
    {
        yield return new WaitForSeconds(delay);
        float t = 0;

        int m = branchTransform.Length;
        // offsetY accumulates each branch's net turn since the sway began; dir holds +1 or -1 for
        // the current swing.
        float[] offsetY = new float[m];
        float[] dir = new float[m];

        for (int j = 0; j < m; j++)
        {
            offsetY[j] = 0;
            dir[j] = 1;
        }

        while (t < shakeDuration)
        {
            t += Time.deltaTime;

            for (int j = 0; j < m; j++)
            {
                if (dir[j] > 0)
                {
                    // Each branch turns about its local Y, and the direction flips once offsetY
                    // passes the angle limit. For example, shakeSpeed 100 with a 0.02 s frame
                    // turns 2 degrees per step, so with a 5 degree limit the swing reverses after
                    // the third step, at 6 degrees.
                    branchTransform[j].Rotate(0, shakeSpeed * Time.deltaTime, 0);

                    offsetY[j] += shakeSpeed * Time.deltaTime;

                    if (offsetY[j] > maxBranchRotationAngle)
                    {
                        dir[j] = -1;
                    }
                }
                else
                {
                    branchTransform[j].Rotate(0, -shakeSpeed * Time.deltaTime, 0);
                    offsetY[j] += -shakeSpeed * Time.deltaTime;

                    if (offsetY[j] < -maxBranchRotationAngle)
                    {
                        dir[j] = 1;
                    }
                }
            }

            yield return new WaitForFixedUpdate();
        }

        InkedUI.ToggleSavingIcon(false);

        yield return new WaitForSeconds(windDelay);

        // Needs leaves to be assigned. StartSave assigns it as soon as its own delay ends, with no
        // yield before, so it exists by the time shakeDuration plus windDelay have passed.
        foreach (GameObject leaf in leaves)
        {
            leaf.GetComponent<Leaf>().Blow();
        }
        FMODUnity.RuntimeManager.PlayOneShot(cherryWindClip, transform.position);

        Samuel.samuelController.ForceWalk(false);

        // The sway state is reset, so the wind sway starts from the branches' current pose and
        // swings positive first.
        t = 0;

        for (int j = 0; j < m; j++)
        {
            offsetY[j] = 0;
            dir[j] = 1;
        }

        while (t < windDuration)
        {
            t += Time.deltaTime;

            for (int j = 0; j < m; j++)
            {
                if (dir[j] > 0)
                {
                    branchTransform[j].Rotate(0, windSpeed * Time.deltaTime, 0);

                    offsetY[j] += shakeSpeed * Time.deltaTime;

                    if (offsetY[j] > maxBranchRotationAngle)
                    {
                        dir[j] = -1;
                    }
                }
                else
                {
                    branchTransform[j].Rotate(0, -windSpeed * Time.deltaTime, 0);
                    offsetY[j] += -shakeSpeed * Time.deltaTime;

                    if (offsetY[j] < -maxBranchRotationAngle)
                    {
                        dir[j] = 1;
                    }
                }
            }

            yield return new WaitForFixedUpdate();
        }

        // The camera zoom set in StartFalling stays for three seconds after the wind ends.
        yield return new WaitForSeconds(3f);
        CameraFollow.cameraFollow.ResetCameraSize();
    }

    
    public bool IsDone()
    {
        return isDone;
    }

}
