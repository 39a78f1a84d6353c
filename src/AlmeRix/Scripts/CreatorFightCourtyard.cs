/*
 * Runs a scripted boss fight once the player steps into a box offset from this object: the ground
 * under the player is dissolved away, waves of buses are telegraphed by ink projectiles from the
 * creator's pen and then spawned around the player, and finally the player's red ink strokes are
 * consumed one at a time while two rope bridges are checked. The main coroutine chains helper
 * coroutines that each stab, raycast from the pen for a start point, launch projectiles and wait,
 * so every wave begins only after its telegraph. Charges and all-directions buses are parented to
 * this object, which lets ResetPuzzle clear them by destroying children, stop every coroutine and
 * restore the scene; completing the fight sets the checkpoint and saves.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;

public class CreatorFightCourtyard : MonoBehaviour
{
    // This script gets the buses inside and start the boss fight.
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;

    /// <summary>
    /// Only x and z are used: AllDirectionsAttack picks random points inside a floorDimensions.x by
    /// floorDimensions.z rectangle centred on this object.
    /// </summary>
    public Vector3 floorDimensions;

    /// <summary>
    /// Every spawned instance is expected to carry a Bus component, which is fetched on each spawn
    /// and crash.
    /// </summary>
    public GameObject busPrefab;
    public GameObject bridgeScenePrefab1;
    public GameObject bridgeScenePrefab2;
    /// <summary>
    /// Its rotation is reused for every charge, and a charge's material color is the starting color
    /// of the fade in DestroyCharges.
    /// </summary>
    public GameObject chargePrefab;

    // MUSIC
    public StudioEventEmitter eventEmitter;

    /// <summary>
    /// cherryLand is dissolved and deactivated when the fight starts while cherryLandEdge is
    /// animated in; ResetPuzzle reverses both.
    /// </summary>
    public GameObject cherryLand;
    public GameObject cherryLandEdge;

    // VOICES
    public SicknessEvent voiceline;

    public GameObject landEmerging;
    /// <summary>
    /// Colliders under these objects are disabled in Start and by a not-done reset, and enabled
    /// only when the fight reaches the bridge phase.
    /// </summary>
    public GameObject[] landEmergingColliders;

    /// <summary>
    /// Becomes the last checkpoint and the respawn point when the fight ends.
    /// </summary>
    public CheckPoint dominosCheckpoint;

    Bounds triggerBounds;

    bool isDoneTrigger = false; // Has the fight entirely triggered?

    /// <summary>
    /// Bridge copies made for the final phase; kept so the charge loop can test their ropes and
    /// ResetPuzzle can destroy them.
    /// </summary>
    GameObject bridge1;
    GameObject bridge2;

    bool isDone = false; // Has the boss fight finished?

	/// <summary>
	/// Puts the courtyard in its pre-fight state; ResetPuzzle repeats the same steps when the fight
	/// is reset as not done.
	/// </summary>
	void Start()
    {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);

        // The templates stay inactive; the fight instantiates copies, leaving the originals for
        // later resets.
        bridgeScenePrefab1.SetActive(false);
        bridgeScenePrefab2.SetActive(false);

        InkedUtils.DissolveImmediate(cherryLandEdge, 1.0f);

        InkedUtils.DissolveImmediate(landEmerging, 1.0f);
        foreach (var l in landEmergingColliders)
        {
            var cols = l.GetComponentsInChildren<Collider>();
            foreach (var c in cols)
            {
                c.enabled = false;
            }
        }
        
	}
	
	/// <summary>
	/// Starts the fight the first frame the player is inside the box; ResetPuzzle(false) clears the
	/// flag so it can fire again.
	/// </summary>
	void Update ()
    {
        if (!isDoneTrigger && triggerBounds.Contains(Samuel.samuelTran.position))
        {
            isDoneTrigger = true;
            StartCoroutine(CreatorFight());
        }
	}

    IEnumerator CreatorFight()
    {
        // Neither dissolve is awaited; the two-second wait below lets them play before cherryLand
        // is deactivated.
        StartCoroutine(InkedUtils.Dissolve(cherryLand, 1.0f, 1.0f));
        StartCoroutine(InkedUtils.Dissolve(cherryLandEdge, 0.0f, 1.0f));

        yield return new WaitForSeconds(2.0f);

        cherryLand.SetActive(false);

        // First phase of attacks  busses form a triangle
        Vector3[] busSpawnPositions1 =
        {   
            Samuel.samuelTran.position + new Vector3(0.0f, 0.0f, 4.0f) * 2.0f, // 0
            Samuel.samuelTran.position + new Vector3(-3.0f, 0.0f, -3.0f) * 2.0f, // 1
            Samuel.samuelTran.position + new Vector3(3.0f, 0.0f, -3.0f) * 2.0f // 2
        };

        // Three rounds of telegraph, three buses, a 1.5 s run, crash and 3 s pause; with the 0.9 s
        // telegraph each round lasts at least 0.9 + 1.5 + 3 = 5.4 s.
        for (int i = 0; i < 3; ++i)
        {
            // Create three projectiles that will turn into busses
            yield return StartCoroutine(CreateProjectiles(busSpawnPositions1));

            // The target handed to StartBus is a snapshot of the player's position taken at spawn.
            GameObject bus1 = (GameObject)Instantiate(busPrefab, Samuel.samuelTran.position + new Vector3(0.0f, 0.0f, 4.0f) * 2.0f, Quaternion.identity);
            bus1.transform.LookAt(Samuel.samuelTran);
            bus1.GetComponent<Bus>().StartBus(Samuel.samuelTran.position, true);


            GameObject bus2 = (GameObject)Instantiate(busPrefab, Samuel.samuelTran.position + new Vector3(-3.0f, 0.0f, -3.0f) * 2.0f, Quaternion.identity);
            bus2.transform.LookAt(Samuel.samuelTran);
            bus2.GetComponent<Bus>().StartBus(Samuel.samuelTran.position, true);


            GameObject bus3 = (GameObject)Instantiate(busPrefab, Samuel.samuelTran.position + new Vector3(3.0f, 0.0f, -3.0f) * 2.0f, Quaternion.identity);
            bus3.transform.LookAt(Samuel.samuelTran);
            bus3.GetComponent<Bus>().StartBus(Samuel.samuelTran.position, true);

            yield return new WaitForSeconds(1.5f);

            // Crashing after 1.5 s ends the attack wherever each bus has got to.
            bus1.GetComponent<Bus>().BusCrash();
            bus2.GetComponent<Bus>().BusCrash();
            bus3.GetComponent<Bus>().BusCrash();

            yield return new WaitForSeconds(3.0f);
        }

        // Second phase  horizontal line from all directions, all dissapear midway
        // A II
        Vector3[] busSpawnPositions21 = new Vector3[5];
        // i runs 0 to 4, so (-7 + 3i) times Vector3.left gives world x offsets of +7, +4, +1, -2,
        // -5 from a point 12 units along +z from the player.
        for (int i = 0; i < busSpawnPositions21.Length; ++i)
        {
            busSpawnPositions21[i] = Samuel.samuelTran.position + new Vector3(0.0f, 0.0f, 4.0f) * 3.0f;
            busSpawnPositions21[i] += (-7.0f + 3.0f * i) * Vector3.left;
        }

        yield return StartCoroutine(CreateProjectiles(busSpawnPositions21));

        GameObject[] buses21 = new GameObject[busSpawnPositions21.Length];
        for (int i = 0; i < busSpawnPositions21.Length; ++i)
        {
            buses21[i] = (GameObject)Instantiate(busPrefab, Samuel.samuelTran.position + new Vector3(0.0f, 0.0f, 4.0f) * 3.0f, Quaternion.identity);
            buses21[i].transform.LookAt(Samuel.samuelTran);
            // Translate is in local space; looking at the player from +z at the same height, the
            // bus's right axis is world -x, so (-7 + 3i) to the right lands on the same +7 to -5 x
            // offsets as the telegraph points.
            buses21[i].transform.Translate((-7.0f + 3.0f * i) * Vector3.right);
            // Each bus is sent 15 units along world -z, from 12 units ahead of the player to 3
            // units past them.
            buses21[i].GetComponent<Bus>().StartBus(buses21[i].transform.position + 15.0f * Vector3.back, true);

        }

        yield return new WaitForSeconds(3.0f);

        // The null test skips any bus destroyed in the meantime, since Unity's == reports
        // destroyed objects as null.
        for (int i = 0; i < buses21.Length; ++i)
        {
            if (buses21[i] != null)
            {
                buses21[i].GetComponent<Bus>().BusCrash();
            }
        }

        yield return new WaitForSeconds(4.0f);

        // A I
        Vector3[] busSpawnPositions22 = new Vector3[5];
        for (int i = 0; i < busSpawnPositions22.Length; ++i)
        {
            // Mirror of the previous wave: a row 12 units along -z, with world x offsets 8.5, 5.5,
            // 2.5, -0.5, -3.5.
            busSpawnPositions22[i] = Samuel.samuelTran.position + new Vector3(0.0f, 0.0f, -4.0f) * 3.0f;
            busSpawnPositions22[i] += (8.5f - 3.0f * i) * Vector3.right;
        }

        yield return StartCoroutine(CreateProjectiles(busSpawnPositions22));

        GameObject[] buses22 = new GameObject[busSpawnPositions22.Length];
        for (int i = 0; i < busSpawnPositions22.Length; ++i)
        {
            buses22[i] = (GameObject)Instantiate(busPrefab, Samuel.samuelTran.position + new Vector3(0.0f, 0.0f, -4.0f) * 3.0f, Quaternion.identity);
            buses22[i].transform.LookAt(Samuel.samuelTran);
            // Facing +z, the bus's local right is world +x, so these offsets match the telegraph
            // row; the buses then run 15 units along +z to 3 units past the player.
            buses22[i].transform.Translate((8.5f - 3.0f * i) * Vector3.right);
            buses22[i].GetComponent<Bus>().StartBus(buses22[i].transform.position + 15.0f * Vector3.forward, true);
        }

        yield return new WaitForSeconds(3.0f);

        for (int i = 0; i < buses22.Length; ++i)
        {
            if (buses22[i] != null)
            {
                buses22[i].GetComponent<Bus>().BusCrash();
            }
        }

        // Last attacks
        yield return new WaitForSeconds(4.0f);

        Vector3[] busSpawnPositions31 = new Vector3[5];
        for (int i = 0; i < busSpawnPositions31.Length; ++i)
        {
            // Side wave: a row 12 units along +x with z offsets -7, -4, -1, 2, 5.
            busSpawnPositions31[i] = Samuel.samuelTran.position + new Vector3(4.0f, 0.0f, 0.0f) * 3.0f;
            busSpawnPositions31[i] += (-7.0f + 3.0f * i) * Vector3.forward;
        }

        yield return StartCoroutine(CreateProjectiles(busSpawnPositions31));

        GameObject[] buses31 = new GameObject[busSpawnPositions31.Length];
        for (int i = 0; i < busSpawnPositions31.Length; ++i)
        {
            buses31[i] = (GameObject)Instantiate(busPrefab, Samuel.samuelTran.position + new Vector3(4.0f, 0.0f, 0.0f) * 3.0f, Quaternion.identity);
            buses31[i].transform.LookAt(Samuel.samuelTran);
            // Looking toward -x, the bus's local right is world +z, matching the row; each then
            // runs 15 units along -x.
            buses31[i].transform.Translate((-7.0f + 3.0f * i) * Vector3.right);
            buses31[i].GetComponent<Bus>().StartBus(buses31[i].transform.position + 15.0f * Vector3.left, true);
        }

        yield return new WaitForSeconds(3.0f);

        for (int i = 0; i < buses31.Length; ++i)
        {
            if (buses31[i] != null)
            {
                buses31[i].GetComponent<Bus>().BusCrash();
            }
        }

        yield return new WaitForSeconds(4.0f);

        Vector3[] busSpawnPositions32 = new Vector3[5];
        for (int i = 0; i < busSpawnPositions32.Length; ++i)
        {
            // Opposite side: a row 12 units along -x with z offsets -8.5, -5.5, -2.5, 0.5, 3.5,
            // which equal (8.5 - 3i) times Vector3.back.
            busSpawnPositions32[i] = Samuel.samuelTran.position + new Vector3(-4.0f, 0.0f, 0.0f) * 3.0f;
            busSpawnPositions32[i] += (8.5f - 3.0f * i) * Vector3.back;
        }

        yield return StartCoroutine(CreateProjectiles(busSpawnPositions32));

        GameObject[] buses32 = new GameObject[busSpawnPositions32.Length];
        for (int i = 0; i < busSpawnPositions32.Length; ++i)
        {
            buses32[i] = (GameObject)Instantiate(busPrefab, Samuel.samuelTran.position + new Vector3(-4.0f, 0.0f, 0.0f) * 3.0f, Quaternion.identity);
            buses32[i].transform.LookAt(Samuel.samuelTran);
            // Looking toward +x, local right is world -z, so the same offsets land on the row;
            // each bus then runs 15 units along +x.
            buses32[i].transform.Translate((8.5f - 3.0f * i) * Vector3.right);
            buses32[i].GetComponent<Bus>().StartBus(buses32[i].transform.position + 15.0f * Vector3.right, true);
        }

        yield return new WaitForSeconds(3.0f);

        for (int i = 0; i < buses32.Length; ++i)
        {
            if (buses32[i] != null)
            {
                buses32[i].GetComponent<Bus>().BusCrash();
            }
        }

        yield return new WaitForSeconds(4.0f);

        yield return StartCoroutine(AllDirectionsAttack());

        // Attack the player from above with bus projections
        Projector samuelProjector = Samuel.samuelTran.Find("ShadowBlob").GetComponent<Projector>();

        // Twenty drops two seconds apart, about 40 s. Random.Range(0, 3) returns 0, 1 or 2, so one
        // drop in three falls from straight above the player and the rest are shifted by up to 10
        // units per axis; Translate applies that shift in the bus's local axes after LookAt, not
        // the world's.
        for (int i = 0; i < 20; ++i)
        {
            Vector3 offset = 15.0f * Vector3.up;
            Vector3 correction = Vector3.zero;

            int rand = Random.Range(0, 3);
            if (rand == 0)
            {
                correction = Vector3.zero;
            }
            else
            {
                correction.x = Random.Range(-10.0f, 10.0f);
                correction.z = Random.Range(-10.0f, 10.0f);
            }

            GameObject bus6 = (GameObject)Instantiate(busPrefab, Samuel.samuelTran.position + offset, Quaternion.identity);
            bus6.transform.LookAt(Samuel.samuelTran);
            bus6.transform.Translate(correction);
            bus6.transform.Rotate(0.0f, Random.Range(0.0f, 360.0f), 0.0f);

            // Make projectile bus appear
            bus6.GetComponent<Bus>().StartBus(bus6.transform.position - 2.0f * offset, true);
            // Starts the bus at dissolve level 1 and animates it to 0 over 0.5 s, the reverse of
            // how cherryLand is taken out.
            InkedUtils.DissolveImmediate(bus6, 1.0f);
            StartCoroutine(InkedUtils.Dissolve(bus6, 0.0f, 0.5f));

            // Project the bus shadow
            GameObject childProjector = new GameObject();
            // Parented under the bus's first child so the shadow follows the falling bus and is
            // destroyed with it.
            childProjector.transform.parent = bus6.transform.GetChild(0); // Parent is bus-holder
            childProjector.transform.localPosition = 0.5f * Vector3.up;
            childProjector.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);

            Projector busProjector = childProjector.AddComponent<Projector>();
            // Near and far clip planes limit the shadow to surfaces 1.7 to 20 units from the
            // projector; aspect and orthographic size are fixed, while field of view, projection
            // mode, material and ignored layers are copied from the player's blob.
            busProjector.nearClipPlane = 1.7f;
            busProjector.farClipPlane = 20.0f;
            busProjector.fieldOfView = samuelProjector.fieldOfView;
            busProjector.aspectRatio = 1.3f;
            busProjector.orthographic = samuelProjector.orthographic;
            busProjector.orthographicSize = 0.6f;
            busProjector.material = samuelProjector.material;
            busProjector.ignoreLayers = samuelProjector.ignoreLayers;


            yield return new WaitForSeconds(2.0f);
        }

        // To start the real phase, the play needs to ink charges the boss gives.
        // Change voice audio 
        eventEmitter.SetParameter("Strip", 1.0f);

        // Instantiate bridge scenes
        bridge1 = (GameObject)Instantiate(bridgeScenePrefab1, bridgeScenePrefab1.transform.position, bridgeScenePrefab1.transform.rotation);
        bridge1.SetActive(true);

        bridge2 = (GameObject)Instantiate(bridgeScenePrefab2, bridgeScenePrefab2.transform.position, bridgeScenePrefab2.transform.rotation);
        bridge2.SetActive(true);

        
        // Change the scene a bit to show its the end of the fight
        StartCoroutine(InkedUtils.Dissolve(landEmerging, 0.0f, 2.0f));
        foreach (var l in landEmergingColliders)
        {
            var cols = l.GetComponentsInChildren<Collider>();
            foreach (var c in cols)
            {
                c.enabled = true;
            }
        }

        // Delete existing ink
        ObjectsScript.objectsScript.DeleteAllBlue();
        ObjectsScript.objectsScript.DeleteAllGreen();
        ObjectsScript.objectsScript.DeleteAllRed();

        // For each red charge you have, wait for 4 seconds and then delete a pile
        while (ObjectsScript.objectsScript.ChargesMax(2) > 0)
        {
            for (int i = 0; i < DrawnObjects.drawnObjects.transform.childCount; ++i)
            {
                if (ObjectsScript.IsRed(DrawnObjects.drawnObjects.transform.GetChild(i).tag))
                {
                    // We found one stroke
                    GameObject go = DrawnObjects.drawnObjects.transform.GetChild(i).gameObject;
                    // Retagging makes IsRed skip this stroke on later scans, so each stroke is
                    // handled once.
                    go.tag = "Untagged";

                    yield return new WaitForSeconds(4.0f);
                    // If the stroke was destroyed during the wait, the break ends this pass and
                    // the outer loop rescans next frame.
                    if (go == null) { break; }

                    // Either bridge's rope being burned down is enough to take the charge path.
                    if (bridge1.GetComponentInChildren<RopeHeld>().IsBurnedDown() || bridge2.GetComponentInChildren<RopeHeld>().IsBurnedDown() )
                    {
                        voiceline.OnSwitch(null);

                        // The charge goes away
                        ObjectsScript.objectsScript.RemoveCharge(2);

                        // The creator does a stabbing animation
                        CreatorArms.Stab();
                        yield return new WaitForSeconds(0.6f);

                        // Find out starting position for the charges
                        Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;
                        // Same pen raycast as in CreateProjectiles, but here its point is the
                        // projectile's destination rather than its start.
                        Vector3 raycastDirection = -CameraFollow.TowardsCamera(inkStartPosition);
                        RaycastHit hit;
                        if (Physics.Raycast(inkStartPosition, raycastDirection, out hit))
                        {
                            inkStartPosition = hit.point;
                        }

                        // Create a projectile towards the platform
                        GameObject projectile = Instantiate<GameObject>(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
                        projectile.GetComponent<ObjectCreationProjectile>().Setup(go.transform.position, inkStartPosition, 0.0f, false, 2);

                        // Delete stroke
                        Destroy(go);

                    }
                    else{
                        // Otherwise, delete the red pile
                        go.tag = "RedFire";
                        go.GetComponent<DrawnObject>().DeleteObject();
                    }


                    

                    // One stroke per pass; the break hands control back to the outer loop.
                    break;
                }
            }

            yield return null;
        }



        // Battle complete
        isDone = true;
        // Respawn is the checkpoint's position plus its respawnPosition offset; the save is
        // written after both are set.
        CheckPoint.lastCheckpoint = dominosCheckpoint;
        Samuel.SetRespawnPosition(dominosCheckpoint.transform.position + dominosCheckpoint.respawnPosition);
        InkedSaveLoad.SaveLocal();
    }

    /// <summary>
    /// Telegraph shared by the bus waves: stab, wait 0.6 s, fire one projectile per target, wait
    /// 0.3 s, so the caller resumes about 0.9 s later. An empty array fires nothing but keeps the
    /// waits.
    /// </summary>
    IEnumerator CreateProjectiles(Vector3[] finalChargePositions)
    {
        // Make creator stab
        CreatorArms.Stab();

        yield return new WaitForSeconds(0.6f);

        Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;

        // Find out starting position
        Vector3 raycastDirection = -CameraFollow.TowardsCamera(inkStartPosition);
        RaycastHit hit;
        if (Physics.Raycast(inkStartPosition, raycastDirection, out hit))
        {
            inkStartPosition = hit.point;
        }

        // Create a projectile towards each charge position
        for (int i = 0; i < finalChargePositions.Length; ++i)
        {
            GameObject projectile = Instantiate<GameObject>(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
            projectile.GetComponent<ObjectCreationProjectile>().Setup(inkStartPosition, finalChargePositions[i], 0.0f, false, 0);
        }

        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// Scatters 50 random floor points, raises a charge at each, then spawns a bus every 0.5 s for
    /// 20 s; that is about 40 buses, and the modulo keeps the index inside the 50 points.
    /// </summary>
    IEnumerator AllDirectionsAttack()
    {
        // Find out random positions for charges
        Vector3[] finalChargePositions = new Vector3[50];

        for (int i = 0; i < finalChargePositions.Length; ++i)
        {
            float randomX = Random.Range(-floorDimensions.x * 0.5f, floorDimensions.x * 0.5f);
            float randomZ = Random.Range(-floorDimensions.z * 0.5f, floorDimensions.z * 0.5f);

            // The 0.01 y offset places each point slightly above this object's height.
            finalChargePositions[i] = transform.position + new Vector3(randomX, 0.01f, randomZ);
        }

        float duration = 20.0f;
        float spawnDelay = 0.5f;
        float lifetime = 10.0f;

        // CreateCharges returns once the charges are grown, and their 20 s countdown in
        // DestroyCharges starts at that moment, alongside the bus loop below.
        yield return StartCoroutine(CreateCharges(finalChargePositions, duration));

        float startTime = Time.time;
        int index = 0;

        while (Time.time - startTime < duration)
        {
            // Not awaited, so buses overlap: each takes about 0.5 s to appear and can live up to
            // 10 s.
            StartCoroutine(CreateBus(finalChargePositions[index], lifetime));
            index = (index + 1) % finalChargePositions.Length;
            yield return new WaitForSeconds(spawnDelay);
        }

        // Last attack phase complete
        yield return new WaitForSeconds(5.0f);
    }

    /// <summary>
    /// Same telegraph as CreateProjectiles, then a charge is instantiated at each target as a child
    /// of this object so ResetPuzzle can clear it, grown in, and handed to DestroyCharges without
    /// waiting.
    /// </summary>
    IEnumerator CreateCharges(Vector3[] finalChargePositions, float duration)
    {
        // Make creator stab
        CreatorArms.Stab();

        yield return new WaitForSeconds(0.6f);

        Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;

        // Find out starting position
        Vector3 raycastDirection = -CameraFollow.TowardsCamera(inkStartPosition);
        RaycastHit hit;
        if (Physics.Raycast(inkStartPosition, raycastDirection, out hit))
        {
            inkStartPosition = hit.point;
        }

        // Create a projectile towards each charge position
        for (int i = 0; i < finalChargePositions.Length; ++i)
        {
            GameObject projectile = Instantiate<GameObject>(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
            projectile.GetComponent<ObjectCreationProjectile>().Setup(inkStartPosition, finalChargePositions[i], 0.0f, false, 0);
        }

        yield return new WaitForSeconds(0.3f);

        // Create final charges
        GameObject[] inkCharges = new GameObject[finalChargePositions.Length];
        for (int i = 0; i < finalChargePositions.Length; ++i)
        {
            inkCharges[i] = (GameObject)Instantiate(chargePrefab, finalChargePositions[i], chargePrefab.transform.rotation);
            inkCharges[i].transform.SetParent(transform);
        }

        // Wait until charges are fully up
        for (float t = 0.0f; t < 1.0f; t += 1 * 2.0f * Time.deltaTime)
        {
            for (int i = 0; i < finalChargePositions.Length; ++i)
            {
                inkCharges[i].transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
            }

            yield return null;
        }

        StartCoroutine(DestroyCharges(inkCharges, duration));
    }

    // Wait for lifetime and destroy charges
    IEnumerator DestroyCharges(GameObject[] inkCharges, float duration)
    {
        yield return new WaitForSeconds(duration);

        // Wait until charges are completely transparent
        Color startColor = inkCharges[0].GetComponent<Renderer>().material.color;

        Color endColor = startColor;
        endColor.a = 0.0f;
        for (float t = 0.0f; t < 1.0f; t += 0.2f * Time.deltaTime)
        {
            Color c = Color.Lerp(startColor, endColor, t);

            for (int i = 0; i < inkCharges.Length; ++i)
            {
                inkCharges[i].GetComponent<Renderer>().material.color = c;
            }
            yield return null;
        }

        // Delete all charges
        for (int i = 0; i < inkCharges.Length; ++i)
        {
            if (inkCharges[i] != null)
            {
                Destroy(inkCharges[i]);
                inkCharges[i] = null;
            }
        }
    }

    /// <summary>
    /// Spawns a child bus facing the player, drives the _Level float on every renderer from 1 to 0
    /// over about 0.5 s, then sends it 60 units along its facing; if it still exists after lifetime
    /// seconds, it is crashed.
    /// </summary>
    IEnumerator CreateBus(Vector3 busPosition, float lifetime)
    {
        // Create bus
        GameObject bus = (GameObject)Instantiate(busPrefab, busPosition, Quaternion.identity);
        bus.transform.SetParent(transform);
        bus.transform.LookAt(Samuel.samuelTran.position);
        for (float t = 0.0f; t < 1.0f; t += 1 * 2.0f * Time.deltaTime)
        {
            var renderers = bus.GetComponentsInChildren<Renderer>();
            foreach (var r in renderers)
            {
                r.material.SetFloat("_Level", 1.0f - t);
            }

            yield return null;
        }

        // Attack the player
        bus.GetComponent<Bus>().StartBus(bus.transform.position + 60.0f * bus.transform.forward, true);

        // In case the bus doesn't crash by itself, crash it by hand after lifetime
        yield return new WaitForSeconds(lifetime);
        if (bus != null)
        {
            bus.GetComponent<Bus>().BusCrash();
            bus = null;
        }
    }

    /// <summary>
    /// Crashes the given bus after delay seconds.
    /// </summary>
    IEnumerator CrashBus(Bus bus, float delay)
    {
        yield return new WaitForSeconds(delay);
        bus.BusCrash();
    }

    /// <summary>
    /// StopAllCoroutines also halts DestroyCharges and CreateBus, so this method clears what they
    /// would have: children of this object are destroyed and the ground restored. With true, both
    /// flags block a restart and the bridges and land stay; with false, the fight can retrigger and
    /// the bridges and emerging land are reverted as in Start.
    /// </summary>
    public void ResetPuzzle(bool newIsDone)
    {
        isDone = newIsDone;
        isDoneTrigger = newIsDone;

        // Stop all ongoing bosss battle coroutines
        StopAllCoroutines();

        // Put back the values of the original scene back
        int childCount = transform.childCount;
        for (int i = childCount - 1; i >= 0; --i)
        {
            Destroy(transform.GetChild(i).gameObject);
        }

        // Bring back ground
        InkedUtils.DissolveImmediate(cherryLand, 0.0f);
        InkedUtils.DissolveImmediate(cherryLandEdge, 1.0f);
        cherryLand.SetActive(true);


        if (!isDone)
        {
            // Delete bridges
            if (bridge1 != null)
            {
                Destroy(bridge1);
            }

            if (bridge2 != null)
            {
                Destroy(bridge2);
            }

            // Delete new level fx
            InkedUtils.DissolveImmediate(landEmerging, 1.0f);
            foreach (var l in landEmergingColliders)
            {
                var cols = l.GetComponentsInChildren<Collider>();
                foreach (var c in cols)
                {
                    c.enabled = false;
                }
            }

        }
    }

    /// <summary>
    /// True only after the red-charge loop ends, or after ResetPuzzle(true).
    /// </summary>
    public bool IsDone()
    {
        return isDone;
    }
}
