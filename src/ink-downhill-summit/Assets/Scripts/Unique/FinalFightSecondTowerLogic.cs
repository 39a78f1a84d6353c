/*
 * Runs a three-stage boss tower fight: buzzsaw waves, then rotating burners guarded by TNT, then
 * gasbus cannons, and finally the tower dissolves and destroys itself. Each stage is a coroutine
 * that loops while the count of remaining doors, TNTs or cannons equals a given value, so every
 * loss switches to a faster or different pattern, and each stage starts the next when it ends.
 * Start picks the entry stage from isRepeated, which skips straight to the gasbus stage. Every
 * spawned projectile is added to forDestroy so GasbusEnd and OnDestroy can remove whatever is
 * still alive. Update keeps fire drawings near the tower turning with it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FinalFightSecondTowerLogic : MonoBehaviour
{
    public GameObject buzzsawPrefab;
    public GameObject gasbusCannonPrefab;
    public GameObject gasbusFloorPrefab;
    /// <summary>
    /// Indexed in step with buzzsawPositionsParents by CheckBuzzsawsTime, so it needs at least as
    /// many entries. OpenDoorsNumber counts it, and the stage loops expect four doors.
    /// </summary>
    public FinalFightBuzzsawsDoor[] finalFightBuzzsawsDoors;
    public Transform[] buzzsawPositionsParents;
    /// <summary>
    /// Indexed in step with tnts when burner states are refreshed, so tnts needs at least as many
    /// entries. Every child of each parent is expected to hold a ParticleSystem somewhere below it,
    /// because its emission is read without a null check.
    /// </summary>
    public GameObject[] burnersParents;
    public Tnt[] tnts;
    /// <summary>
    /// gasbusLids, gasbusStartPositions, finalFightGasbusCannons and gasbusCannonDirections all
    /// share one cannon index. That index wraps with % 4 and is scanned from 0 to 3, so each array
    /// needs four entries.
    /// </summary>
    public Transform[] gasbusLids;
    public Transform[] gasbusStartPositions;
    public FinalFightGasbusCannon[] finalFightGasbusCannons;
    /// <summary>
    /// Multiplied component by component with a random 8 to 15 offset, so the signs choose the
    /// landing quadrant. For example, (-1, 0, 1) with a roll of (10, 0, 13) gives an offset of
    /// (-10, 0, 13).
    /// </summary>
    public Vector3[] gasbusCannonDirections;
    /// <summary>
    /// Added to transform.position without being rotated, so it is a world-space offset from the
    /// pivot. fireCheckRadius is measured from that point.
    /// </summary>
    public Vector3 fireCheckPosition;
    public float fireCheckRadius;

    /// <summary>
    /// isDone, isBuzzsawDone and isBurnerDone are only ever set to true and are read through the
    /// public getters at the end of the class.
    /// </summary>
    private bool isDone;
    private bool isBuzzsawDone;
    private bool isBurnerDone;
    /// <summary>
    /// Read only in Start, so SetRepeated has to be called before Start runs to have any effect.
    /// </summary>
    private bool isRepeated;

    private Rigidbody myRigidbody;
    private float nextBurnerChangeTime;
    /// <summary>
    /// Forward vector from the previous Update. Comparing it with the current forward gives this
    /// frame's yaw change.
    /// </summary>
    private Vector3 lastRotation;

    /// <summary>
    /// Holds every live buzzsaw and gasbus object. The spawning coroutines remove their own objects
    /// when they finish, and the sweeps in GasbusEnd and OnDestroy catch anything a stopped
    /// coroutine left behind.
    /// </summary>
    private List<GameObject> forDestroy = new List<GameObject>();

    private void Start()
    {
        // All stage rotations go through this Rigidbody with MoveRotation, so the component has to
        // exist on the same object.
        myRigidbody = GetComponent<Rigidbody>();

        // The TNTs stay hidden until BurnerAttack reveals them.
        foreach(Tnt t in tnts)
        {
            t.gameObject.SetActive(false);
        }
        // All burner particle emission starts off. BuzzsawAttack switches it on when the saw stage
        // ends.
        foreach(GameObject b in burnersParents)
        {
            for(int i = 0; i < b.transform.childCount; i++)
            {
                var emissionModule = b.transform.GetChild(i).GetComponentInChildren<ParticleSystem>().emission;
                emissionModule.enabled = false;
            }
        }

        if(!isRepeated)
        {
            StartCoroutine(BuzzsawAttack());
        } 
        else
        {
            // A repeated run lowers the tower by 8 units before going straight to the gasbus
            // stage.
            transform.position += 8f * Vector3.down;
            StartCoroutine(GasbusAttack());
        }
    }

    private void Update()
    {
        // Scans every child of the shared drawn-objects root each frame, not only the drawings
        // near the tower.
        for (int i = 0; i < DrawnObjects.drawnObjects.transform.childCount; i++)
        {
            DrawnObject currentDrawnObject = DrawnObjects.drawnObjects.transform.GetChild(i).GetComponent<DrawnObject>();
            // Only Fire drawings within fireCheckRadius of the check point are carried along.
            // Children without a DrawnObject component are skipped.
            if (currentDrawnObject != null && currentDrawnObject.drawnObjectType == Sketch.SketchType.Fire && Vector3.Distance(currentDrawnObject.transform.position, transform.position + fireCheckPosition) < fireCheckRadius)
            {
                // Vector3.Angle has no sign, so the y of the cross product supplies the turn
                // direction. A yaw of +2° this frame gives cross.y = -sin 2°, so sign = +1 and the
                // drawing is turned +2° about the tower pivot, matching the tower.
                Vector3 cross = Vector3.Cross(transform.forward, lastRotation);
                float sign = -Mathf.Sign(cross.y);
                currentDrawnObject.transform.RotateAround(transform.position, Vector3.up, sign * Vector3.Angle(transform.forward, lastRotation));
            }
        }
        // Stored after the loop so the next frame measures only its own rotation.
        lastRotation = transform.forward;
    }

    public void SetRepeated(bool newIsRepeated)
    {
        isRepeated = newIsRepeated;
    }

    /// <summary>
    /// Four sub-stages keyed by the number of open doors. Each loop tests that count for equality,
    /// so if two doors close at once, the stages in between are skipped.
    /// </summary>
    private IEnumerator BuzzsawAttack()
    {
        yield return new WaitForSeconds(3f);
        // With all four doors open the tower stands still and fires one parent's saw set at a
        // time, 2 seconds apart, cycling through the parents.
        while (OpenDoorsNumber() == 4)
        {
            for (int i = 0; i < buzzsawPositionsParents.Length; i++)
            {
                for (int j = 0; j < buzzsawPositionsParents[i].childCount; j++)
                {
                    CreateBuzzsaws(buzzsawPositionsParents[i].GetChild(j));
                }
                // These breaks only leave the inner for; the while then re-tests the count and
                // falls through to the next stage.
                if (OpenDoorsNumber() != 4) break;
                yield return new WaitForSeconds(2f);
                if (OpenDoorsNumber() != 4) break;
            }
        }
        yield return new WaitForSeconds(3f);
        // Spawning starts on the first frame after this one, because CheckBuzzsawsTime needs
        // Time.time to be strictly greater.
        float nextSpawnTime = Time.time;
        while (OpenDoorsNumber() == 3)
        {
            // With three doors open, each cycle is a 90° turn over 5 seconds (i advances by
            // deltaTime / 5) and then a 5-second hold. Saws keep spawning during both.
            Vector3 startRot = transform.eulerAngles;
            // eulerAngles comes back normalised, so a start at 270° gives an end of 360°. The lerp
            // still covers exactly 90°.
            Vector3 endRot = transform.eulerAngles + new Vector3(0f, 90f, 0f);
            for (float i = 0f; i < 1f; i += Time.deltaTime / 5f)
            {
                // Eases the quarter turn. Later stages use shorter durations: 4 seconds with two
                // doors open and 3 with one, with no hold.
                float smoothParam = InkedCurves.inkedCurves.fadeInSmoothSmooth.Evaluate(i);
                myRigidbody.MoveRotation(Quaternion.Euler(Vector3.Lerp(startRot, endRot, smoothParam)));
                nextSpawnTime = CheckBuzzsawsTime(nextSpawnTime);
                // Leaves mid-turn as soon as a door closes, so the tower stops at whatever angle
                // it had reached.
                if (OpenDoorsNumber() != 3) break;
                yield return null;
            }
            for (float i = 0f; i < 1f; i += Time.deltaTime / 5f)
            {
                nextSpawnTime = CheckBuzzsawsTime(nextSpawnTime);
                if (OpenDoorsNumber() != 3) break;
                yield return null;
            }
        }
        while (OpenDoorsNumber() == 2)
        {
            Vector3 startRot = transform.eulerAngles;
            Vector3 endRot = transform.eulerAngles + new Vector3(0f, 90f, 0f);
            for (float i = 0f; i < 1f; i += Time.deltaTime / 4f)
            {
                float smoothParam = InkedCurves.inkedCurves.fadeInSmoothSmooth.Evaluate(i);
                myRigidbody.MoveRotation(Quaternion.Euler(Vector3.Lerp(startRot, endRot, smoothParam)));
                nextSpawnTime = CheckBuzzsawsTime(nextSpawnTime);
                if (OpenDoorsNumber() != 2) break;
                yield return null;
            }
        }
        while (OpenDoorsNumber() == 1)
        {
            Vector3 startRot = transform.eulerAngles;
            Vector3 endRot = transform.eulerAngles + new Vector3(0f, 90f, 0f);
            for (float i = 0f; i < 1f; i += Time.deltaTime / 3f)
            {
                float smoothParam = InkedCurves.inkedCurves.fadeInSmoothSmooth.Evaluate(i);
                myRigidbody.MoveRotation(Quaternion.Euler(Vector3.Lerp(startRot, endRot, smoothParam)));
                nextSpawnTime = CheckBuzzsawsTime(nextSpawnTime);
                if (OpenDoorsNumber() != 1) break;
                yield return null;
            }
        }
        // Reached once every door is done.
        isBuzzsawDone = true;

        yield return new WaitForSeconds(1f);
        for (int i = 0; i < burnersParents.Length; i++)
        {
            for (int j = 0; j < burnersParents[i].transform.childCount; j++)
            {
                var emissionModule = burnersParents[i].transform.GetChild(j).GetComponentInChildren<ParticleSystem>().emission;
                emissionModule.enabled = true;
            }
        }
        // Called with a null argument on this object's own SwitchableDoor.
        GetComponent<SwitchableDoor>().OnSwitch(null);
        // Turns toward the nearest right angle at 30° per second. From 100° the target is 90°,
        // which takes about a third of a second.
        Quaternion targetRotation = FindNearestRotation();
        while (Quaternion.Angle(transform.rotation, targetRotation) > 1f)
        {
            // Writes transform.rotation directly instead of going through the Rigidbody.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, 30f * Time.deltaTime);
            yield return null;
        }
        yield return new WaitForSeconds(5f);
        StartCoroutine(BurnerAttack());
    }

    /// <summary>
    /// Checks 0°, 90° and 180° in turn and accepts the first within 45°; otherwise it returns 270°.
    /// A tie at exactly 45° goes to the earlier candidate. Quaternion.Angle measures the full
    /// rotation, so tilt counts as well as yaw.
    /// </summary>
    private Quaternion FindNearestRotation()
    {
        float curAngle = Quaternion.Angle(transform.rotation, Quaternion.identity);
        if (curAngle <= 45f) return Quaternion.identity;
        curAngle = Quaternion.Angle(transform.rotation, Quaternion.Euler(0f, 90f, 0f));
        if (curAngle <= 45f) return Quaternion.Euler(0f, 90f, 0f);
        curAngle = Quaternion.Angle(transform.rotation, Quaternion.Euler(0f, 180f, 0f));
        if (curAngle <= 45f) return Quaternion.Euler(0f, 180f, 0f);
        return Quaternion.Euler(0f, 270f, 0f);
    }

    /// <summary>
    /// Spawns at most once every 3 seconds. The deadline is passed by value, so callers have to
    /// store the returned value or spawning would fire every frame.
    /// </summary>
    private float CheckBuzzsawsTime(float nextSpawnTime)
    {
        if (Time.time > nextSpawnTime)
        {
            nextSpawnTime = Time.time + 3f;
            for (int i = 0; i < buzzsawPositionsParents.Length; i++)
            {
                // Parents whose matching door is done get no more saws.
                if (finalFightBuzzsawsDoors[i].IsDone()) continue;
                for (int j = 0; j < buzzsawPositionsParents[i].childCount; j++)
                {
                    CreateBuzzsaws(buzzsawPositionsParents[i].GetChild(j));
                }
            }
        }
        return nextSpawnTime;
    }

    private void CreateBuzzsaws(Transform target)
    {
        // The child's position and forward set where the saws spawn and which way they travel.
        StartCoroutine(CreateBuzzsaw(target.position, target.forward));
    }

    /// <summary>
    /// Spawns three saws side by side, 0.5 units apart along the direction turned 90° about y. They
    /// fade in, travel 60 units, fade out and are destroyed.
    /// </summary>
    private IEnumerator CreateBuzzsaw(Vector3 buzzsawPosition, Vector3 buzzsawDirection)
    {
        Vector3 rightDirection = (Quaternion.Euler(0f, 90f, 0f) * buzzsawDirection).normalized;
        GameObject buzzsaw1 = Instantiate(buzzsawPrefab, buzzsawPosition, Quaternion.LookRotation(buzzsawDirection));
        GameObject buzzsaw2 = Instantiate(buzzsawPrefab, buzzsawPosition + rightDirection * 0.5f, Quaternion.LookRotation(buzzsawDirection));
        GameObject buzzsaw3 = Instantiate(buzzsawPrefab, buzzsawPosition - rightDirection * 0.5f, Quaternion.LookRotation(buzzsawDirection));
        forDestroy.Add(buzzsaw1);
        forDestroy.Add(buzzsaw2);
        forDestroy.Add(buzzsaw3);

        // Parented to the tower while fading in so they turn with it. They are unparented before
        // they start travelling.
        buzzsaw1.transform.parent = transform;
        buzzsaw1.GetComponent<Buzzsaw>().positionOffset = Vector3.zero;
        buzzsaw1.GetComponent<Buzzsaw>().waitTime = 100f;
        buzzsaw2.transform.parent = transform;
        buzzsaw2.GetComponent<Buzzsaw>().positionOffset = Vector3.zero;
        buzzsaw2.GetComponent<Buzzsaw>().waitTime = 100f;
        buzzsaw3.transform.parent = transform;
        buzzsaw3.GetComponent<Buzzsaw>().positionOffset = Vector3.zero;
        buzzsaw3.GetComponent<Buzzsaw>().waitTime = 100f;
        // i advances by 2 × deltaTime, so the fade takes about 0.5 seconds. Renderer.material
        // gives each renderer its own material instance, so _Level changes don't touch the shared
        // asset.
        for (float i = 0f; i < 1f; i += 2f * Time.deltaTime)
        {
            foreach (Renderer r in buzzsaw1.GetComponentsInChildren<Renderer>())
            {
                r.material.SetFloat("_Level", 1f - i);
            }
            foreach (Renderer r in buzzsaw2.GetComponentsInChildren<Renderer>())
            {
                r.material.SetFloat("_Level", 1f - i);
            }
            foreach (Renderer r in buzzsaw3.GetComponentsInChildren<Renderer>())
            {
                r.material.SetFloat("_Level", 1f - i);
            }
            yield return null;
        }
        buzzsaw1.transform.parent = null;
        buzzsaw2.transform.parent = null;
        buzzsaw3.transform.parent = null;

        Vector3 startPos1 = buzzsaw1.transform.position;
        // The travel direction is the one passed in at spawn time.
        Vector3 endPos1 = buzzsaw1.transform.position + 60f * buzzsawDirection;
        Vector3 startPos2 = buzzsaw2.transform.position;
        Vector3 endPos2 = buzzsaw2.transform.position + 60f * buzzsawDirection;
        Vector3 startPos3 = buzzsaw3.transform.position;
        Vector3 endPos3 = buzzsaw3.transform.position + 60f * buzzsawDirection;
        // At 0.15 × deltaTime per frame, the 60-unit run takes about 6.7 seconds, roughly 9 units
        // per second.
        for (float i = 0f; i < 1f; i += 0.15f * Time.deltaTime)
        {
            buzzsaw1.transform.position = Vector3.Lerp(startPos1, endPos1, i);
            buzzsaw2.transform.position = Vector3.Lerp(startPos2, endPos2, i);
            buzzsaw3.transform.position = Vector3.Lerp(startPos3, endPos3, i);
            // While any of the three saws is cutting, 0.1 × deltaTime is taken back. Net progress
            // is then 0.05 × deltaTime, a third of normal speed or about 3 units per second, and
            // all three saws slow down together.
            if(buzzsaw1.GetComponent<Buzzsaw>().IsCutting() || buzzsaw2.GetComponent<Buzzsaw>().IsCutting() || buzzsaw3.GetComponent<Buzzsaw>().IsCutting()) i -= 0.1f * Time.deltaTime;
            yield return null;
        }
        for (float i = 0f; i < 1f; i += 2f * Time.deltaTime)
        {
            foreach (Renderer r in buzzsaw1.GetComponentsInChildren<Renderer>())
            {
                r.material.SetFloat("_Level", i);
            }
            foreach (Renderer r in buzzsaw2.GetComponentsInChildren<Renderer>())
            {
                r.material.SetFloat("_Level", i);
            }
            foreach (Renderer r in buzzsaw3.GetComponentsInChildren<Renderer>())
            {
                r.material.SetFloat("_Level", i);
            }
            yield return null;
        }
        // Removed from the list before Destroy so later sweeps don't hold entries for objects that
        // are already gone.
        forDestroy.Remove(buzzsaw1);
        forDestroy.Remove(buzzsaw2);
        forDestroy.Remove(buzzsaw3);
        Destroy(buzzsaw1);
        Destroy(buzzsaw2);
        Destroy(buzzsaw3);
    }

    /// <summary>
    /// Counts doors whose IsDone is false. An empty array gives 0.
    /// </summary>
    private int OpenDoorsNumber()
    {
        int openDoorsNumber = 0;
        foreach(FinalFightBuzzsawsDoor ffbd in finalFightBuzzsawsDoors)
        {
            if (!ffbd.IsDone()) openDoorsNumber++;
        }
        return openDoorsNumber;
    }

    private IEnumerator BurnerAttack()
    {
        // TNT burn area used once the fade-in delay has passed.
        Vector3 dimensions = new Vector3(2f, 4f, 2f);
        foreach (Tnt t in tnts)
        {
            // burnAreaDimensions stays zero for the first 2 seconds. It only gets its 2 × 4 × 2
            // size after the wait below.
            t.burnAreaDimensions = Vector3.zero;
            t.gameObject.SetActive(true);
            // Sets the dissolve level to 1 at once, then starts a dissolve toward 0.
            InkedUtils.DissolveImmediate(t.gameObject, 1f);
            StartCoroutine(InkedUtils.Dissolve(t.gameObject, 0f, 2f));
        }
        yield return new WaitForSeconds(2f);
        foreach (Tnt t in tnts)
        {
            t.burnAreaDimensions = dimensions;
        }
        // Like the saw spawner, the first burner toggle happens on the next frame. Because
        // isBurnerOn starts false, that first toggle turns the burners on.
        nextBurnerChangeTime = Time.time;
        bool isBurnerOn = false;
        // With all four TNTs intact the tower turns 90° every 7 seconds, and all burners flip
        // together every 3.5 seconds.
        while (TntNumber() == 4)
        {
            Vector3 startRot = transform.eulerAngles;
            Vector3 endRot = transform.eulerAngles + new Vector3(0f, 90f, 0f);
            for (float i = 0f; i < 1f; i += Time.deltaTime / 7f)
            {
                float smoothParam = InkedCurves.inkedCurves.fadeInSmoothSmooth.Evaluate(i);
                myRigidbody.MoveRotation(Quaternion.Euler(Vector3.Lerp(startRot, endRot, smoothParam)));
                isBurnerOn = CheckBurnerTime(isBurnerOn);
                if (TntNumber() != 4) break;
                yield return null;
            }
        }
        // Called at each stage change. The burner refresh that follows leaves on only the groups
        // whose TNT (same index) has not exploded.
        ObjectsScript.objectsScript.DeleteAllRed();
        for (int i = 0; i < burnersParents.Length; i++)
        {
            for (int j = 0; j < burnersParents[i].transform.childCount; j++)
            {
                var emissionModule = burnersParents[i].transform.GetChild(j).GetComponentInChildren<ParticleSystem>().emission;
                emissionModule.enabled = !tnts[i].IsExploded();
            }
        }
        yield return new WaitForSeconds(1f);
        // With three TNTs left the tower turns the other way, -90° over 4 seconds. Burners are no
        // longer toggled and keep the state set above.
        while (TntNumber() == 3)
        {
            Vector3 startRot = transform.eulerAngles;
            Vector3 endRot = transform.eulerAngles + new Vector3(0f, -90f, 0f);
            for (float i = 0f; i < 1f; i += Time.deltaTime / 4f)
            {
                float smoothParam = InkedCurves.inkedCurves.fadeInSmoothSmooth.Evaluate(i);
                myRigidbody.MoveRotation(Quaternion.Euler(Vector3.Lerp(startRot, endRot, smoothParam)));
                if (TntNumber() != 3) break;
                yield return null;
            }
        }
        ObjectsScript.objectsScript.DeleteAllRed();
        for (int i = 0; i < burnersParents.Length; i++)
        {
            for (int j = 0; j < burnersParents[i].transform.childCount; j++)
            {
                var emissionModule = burnersParents[i].transform.GetChild(j).GetComponentInChildren<ParticleSystem>().emission;
                emissionModule.enabled = !tnts[i].IsExploded();
            }
        }
        yield return new WaitForSeconds(1f);
        // The last two stages use a linear lerp with no easing curve: +90° over 3 seconds with two
        // TNTs left, and -90° over 2 seconds with one.
        while (TntNumber() == 2)
        {
            Vector3 startRot = transform.eulerAngles;
            Vector3 endRot = transform.eulerAngles + new Vector3(0f, 90f, 0f);
            for (float i = 0f; i < 1f; i += Time.deltaTime / 3f)
            {
                myRigidbody.MoveRotation(Quaternion.Euler(Vector3.Lerp(startRot, endRot, i)));
                if (TntNumber() != 2) break;
                yield return null;
            }
        }
        ObjectsScript.objectsScript.DeleteAllRed();
        for (int i = 0; i < burnersParents.Length; i++)
        {
            for (int j = 0; j < burnersParents[i].transform.childCount; j++)
            {
                var emissionModule = burnersParents[i].transform.GetChild(j).GetComponentInChildren<ParticleSystem>().emission;
                emissionModule.enabled = !tnts[i].IsExploded();
            }
        }
        yield return new WaitForSeconds(1f);
        while (TntNumber() == 1)
        {
            Vector3 startRot = transform.eulerAngles;
            Vector3 endRot = transform.eulerAngles + new Vector3(0f, -90f, 0f);
            for (float i = 0f; i < 1f; i += Time.deltaTime / 2f)
            {
                myRigidbody.MoveRotation(Quaternion.Euler(Vector3.Lerp(startRot, endRot, i)));
                if (TntNumber() != 1) break;
                yield return null;
            }
        }
        ObjectsScript.objectsScript.DeleteAllRed();
        for (int i = 0; i < burnersParents.Length; i++)
        {
            for (int j = 0; j < burnersParents[i].transform.childCount; j++)
            {
                var emissionModule = burnersParents[i].transform.GetChild(j).GetComponentInChildren<ParticleSystem>().emission;
                emissionModule.enabled = !tnts[i].IsExploded();
            }
        }
        // Set after the last refresh, at which point every burner whose TNT exploded has been
        // switched off.
        isBurnerDone = true;

        yield return new WaitForSeconds(2f);
        // Aims 45° past the nearest right angle, then turns there at 30° per second.
        Quaternion targetRotation = FindNearestRotation() * Quaternion.Euler(0f, 45f, 0f);
        while (Quaternion.Angle(transform.rotation, targetRotation) > 1f)
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, 30f * Time.deltaTime);
            yield return null;
        }
        Vector3 startPos = transform.position;
        Vector3 endPos = transform.position + 2f * Vector3.down;
        // Lowers the tower by 2 units over 2 seconds (i advances by 0.5 × deltaTime) before the
        // gasbus stage starts.
        for (float i = 0f; i < 1f; i += 0.5f * Time.deltaTime)
        {
            transform.position = Vector3.Lerp(startPos, endPos, i);
            yield return null;
        }
        StartCoroutine(GasbusAttack());
    }

    /// <summary>
    /// Flips every burner to the same new state every 3.5 seconds. The deadline is kept in a field,
    /// but the on/off state is carried by the caller through the argument and return value.
    /// </summary>
    private bool CheckBurnerTime(bool isBurnerOn)
    {
        if (Time.time > nextBurnerChangeTime)
        {
            nextBurnerChangeTime = Time.time + 3.5f;
            isBurnerOn = !isBurnerOn;
            foreach (GameObject b in burnersParents)
            {
                for (int j = 0; j < b.transform.childCount; j++)
                {
                    var emissionModule = b.transform.GetChild(j).GetComponentInChildren<ParticleSystem>().emission;
                    emissionModule.enabled = isBurnerOn;
                }
            }
        }
        return isBurnerOn;
    }

    /// <summary>
    /// Counts TNTs that have not exploded.
    /// </summary>
    private int TntNumber()
    {
        int tntsNumber = 0;
        foreach (Tnt t in tnts)
        {
            if (!t.IsExploded()) tntsNumber++;
        }
        return tntsNumber;
    }

    /// <summary>
    /// Sub-stages keyed by the number of live cannons. Each cycle spins the tower, opens a lid,
    /// fires a gasbus at a random spot in that cannon's quadrant, waits, closes the lid and moves
    /// on to the next cannon.
    /// </summary>
    private IEnumerator GasbusAttack()
    {
        int cannonIndex = 0;
        Quaternion startRot = gasbusLids[cannonIndex].localRotation;
        Quaternion endRot = startRot * Quaternion.Euler(180f, 0f, 0f);
        while (GasbusNumber() == 4)
        {
            foreach (FinalFightGasbusCannon ffgc in finalFightGasbusCannons)
            {
                // Cannons can't be destroyed while the tower spins. They become destroyable again
                // once it stops.
                ffgc.SetCanBeDestroyed(false);
            }
            Vector3 startEuler = transform.eulerAngles;
            // The lerp runs on Euler angles, not quaternions, so the body really turns through
            // 1530° (four full turns plus 90°) in 3 seconds. A quaternion lerp between the same
            // two ends would only turn the net 90°.
            Vector3 endEuler = transform.eulerAngles + new Vector3(0f, 1530f, 0f);
            for (float i = 0f; i < 1f; i += Time.deltaTime / 3f)
            {
                float smoothParam = InkedCurves.inkedCurves.fadeInSharpSmooth.Evaluate(i);
                myRigidbody.MoveRotation(Quaternion.Euler(Vector3.Lerp(startEuler, endEuler, smoothParam)));
                yield return null;
            }
            // The loop stops before i reaches 1, so the exact end rotation is set here.
            myRigidbody.MoveRotation(Quaternion.Euler(Vector3.Lerp(startEuler, endEuler, 1f)));
            foreach (FinalFightGasbusCannon ffgc in finalFightGasbusCannons)
            {
                ffgc.SetCanBeDestroyed(true);
            }
            startRot = gasbusLids[cannonIndex].localRotation;
            endRot = startRot * Quaternion.Euler(180f, 0f, 0f);
            // Flips the lid 180° about its local x axis over 1 second.
            for (float i = 0f; i < 1f; i += Time.deltaTime)
            {
                float smoothParam = InkedCurves.inkedCurves.fadeInSmoothSharp.Evaluate(i);
                gasbusLids[cannonIndex].localRotation = Quaternion.Lerp(startRot, endRot, smoothParam);
                yield return null;
            }
            gasbusLids[cannonIndex].localRotation = Quaternion.Lerp(startRot, endRot, 1f);

            Vector3 endPosition = new Vector3(Random.Range(8f, 15f), 0f, Random.Range(8f, 15f));
            // Starts 20 units above the tower and casts straight down, so the landing point sits
            // on whatever surface is below.
            endPosition = transform.position + 20f * Vector3.up + Vector3.Scale(endPosition, gasbusCannonDirections[cannonIndex]);
            RaycastHit raycastHit;
            if (Physics.Raycast(endPosition, Vector3.down, out raycastHit))
            {
                endPosition = raycastHit.point;
                // If the ray lands on the player, the target is nudged by one direction vector so
                // the gasbus lands just beside them.
                if (raycastHit.collider.tag == "Player")
                    endPosition += gasbusCannonDirections[cannonIndex];
            }
            // Checked before firing so no gasbus is launched once a cannon falls.
            if (GasbusNumber() != 4) break;
            StartCoroutine(CreateGasbus(gasbusStartPositions[cannonIndex].position, endPosition));
            // Waits up to 7 seconds but stops waiting as soon as a cannon falls.
            for (float i = 0f; i < 7f; i += Time.deltaTime)
            {
                if (GasbusNumber() != 4) break;
                yield return null;
            }
            if (GasbusNumber() != 4) break;
            for (float i = 0f; i < 1f; i += Time.deltaTime)
            {
                float smoothParam = InkedCurves.inkedCurves.fadeInSmoothSharp.Evaluate(i);
                gasbusLids[cannonIndex].localRotation = Quaternion.Lerp(endRot, startRot, smoothParam);
                yield return null;
            }
            gasbusLids[cannonIndex].localRotation = Quaternion.Lerp(endRot, startRot, 1f);
            if (GasbusNumber() != 4) break;
            // Moves to the next cannon index, wrapping after 3.
            cannonIndex = (cannonIndex + 1) % 4;
        }
        // Advances the index once more when the four-cannon stage ends.
        cannonIndex = (cannonIndex + 1) % 4;
        yield return new WaitForSeconds(3f);
        while (GasbusNumber() == 3)
        {
            foreach (FinalFightGasbusCannon ffgc in finalFightGasbusCannons)
            {
                ffgc.SetCanBeDestroyed(false);
            }
            Vector3 startEuler = transform.eulerAngles;
            Vector3 endEuler = transform.eulerAngles + new Vector3(0f, 1530f, 0f);
            for (float i = 0f; i < 1f; i += Time.deltaTime / 3f)
            {
                float smoothParam = InkedCurves.inkedCurves.fadeInSharpSmooth.Evaluate(i);
                myRigidbody.MoveRotation(Quaternion.Euler(Vector3.Lerp(startEuler, endEuler, smoothParam)));
                yield return null;
            }
            myRigidbody.MoveRotation(Quaternion.Euler(Vector3.Lerp(startEuler, endEuler, 1f)));
            foreach (FinalFightGasbusCannon ffgc in finalFightGasbusCannons)
            {
                ffgc.SetCanBeDestroyed(true);
            }
            startRot = gasbusLids[cannonIndex].localRotation;
            endRot = startRot * Quaternion.Euler(180f, 0f, 0f);
            for (float i = 0f; i < 1f; i += Time.deltaTime)
            {
                float smoothParam = InkedCurves.inkedCurves.fadeInSmoothSharp.Evaluate(i);
                gasbusLids[cannonIndex].localRotation = Quaternion.Lerp(startRot, endRot, smoothParam);
                yield return null;
            }
            gasbusLids[cannonIndex].localRotation = Quaternion.Lerp(startRot, endRot, 1f);

            Vector3 endPosition = new Vector3(Random.Range(8f, 15f), 0f, Random.Range(8f, 15f));
            endPosition = transform.position + 20f * Vector3.up + Vector3.Scale(endPosition, gasbusCannonDirections[cannonIndex]);
            RaycastHit raycastHit;
            if (Physics.Raycast(endPosition, Vector3.down, out raycastHit))
            {
                endPosition = raycastHit.point;
                if (raycastHit.collider.tag == "Player")
                    endPosition += gasbusCannonDirections[cannonIndex];
            }
            if (GasbusNumber() != 3) break;
            StartCoroutine(CreateGasbus(gasbusStartPositions[cannonIndex].position, endPosition));
            // With three cannons left the wait drops to 4 seconds.
            for (float i = 0f; i < 4f; i += Time.deltaTime)
            {
                if (GasbusNumber() != 3) break;
                yield return null;
            }
            if (GasbusNumber() != 3) break;
            for (float i = 0f; i < 1f; i += Time.deltaTime)
            {
                float smoothParam = InkedCurves.inkedCurves.fadeInSmoothSharp.Evaluate(i);
                gasbusLids[cannonIndex].localRotation = Quaternion.Lerp(endRot, startRot, smoothParam);
                yield return null;
            }
            gasbusLids[cannonIndex].localRotation = Quaternion.Lerp(endRot, startRot, 1f);
            if (GasbusNumber() != 3) break;
            cannonIndex = (cannonIndex + 1) % 4;
            // While three cannons are live exactly one is done, so a single skip always lands on a
            // live cannon.
            if (finalFightGasbusCannons[cannonIndex].IsDone())
            {
                cannonIndex = (cannonIndex + 1) % 4;
            }
        }
        yield return new WaitForSeconds(3f);
        bool areLidsOpen = false;
        cannonIndex = -1;
        int cannonIndex2 = -1;
        // Picks the first live cannon as cannonIndex and the second as cannonIndex2. If fewer are
        // live, the unfilled index stays -1.
        for (int i = 0; i < 4; i++)
        {
            if(cannonIndex == -1 && !finalFightGasbusCannons[i].IsDone())
            {
                cannonIndex = i;
            }
            else if(cannonIndex2 == -1 && !finalFightGasbusCannons[i].IsDone())
            {
                cannonIndex2 = i;
            }
        }
        Quaternion startRot2 = Quaternion.identity;
        // Guards against indexing the lid array with -1 when only one cannon is live.
        if (cannonIndex2 != -1) startRot2 = gasbusLids[cannonIndex2].localRotation;
        Quaternion endRot2 = startRot2 * Quaternion.Euler(180f, 0f, 0f);
        // With two cannons left, both lids open together and two gasbuses fire at once. Each cycle
        // ends with a 7-second wait, the lids closing and 2 more seconds.
        while (GasbusNumber() == 2)
        {
            foreach (FinalFightGasbusCannon ffgc in finalFightGasbusCannons)
            {
                ffgc.SetCanBeDestroyed(false);
            }
            Vector3 startEuler = transform.eulerAngles;
            Vector3 endEuler = transform.eulerAngles + new Vector3(0f, 1530f, 0f);
            for (float i = 0f; i < 1f; i += Time.deltaTime / 3f)
            {
                float smoothParam = InkedCurves.inkedCurves.fadeInSharpSmooth.Evaluate(i);
                myRigidbody.MoveRotation(Quaternion.Euler(Vector3.Lerp(startEuler, endEuler, smoothParam)));
                yield return null;
            }
            myRigidbody.MoveRotation(Quaternion.Euler(Vector3.Lerp(startEuler, endEuler, 1f)));
            foreach (FinalFightGasbusCannon ffgc in finalFightGasbusCannons)
            {
                ffgc.SetCanBeDestroyed(true);
            }
            startRot = gasbusLids[cannonIndex].localRotation;
            endRot = startRot * Quaternion.Euler(180f, 0f, 0f);
            startRot2 = gasbusLids[cannonIndex2].localRotation;
            endRot2 = startRot2 * Quaternion.Euler(180f, 0f, 0f);
            for (float i = 0f; i < 1f; i += Time.deltaTime)
            {
                float smoothParam = InkedCurves.inkedCurves.fadeInSmoothSharp.Evaluate(i);
                gasbusLids[cannonIndex].localRotation = Quaternion.Lerp(startRot, endRot, smoothParam);
                gasbusLids[cannonIndex2].localRotation = Quaternion.Lerp(startRot2, endRot2, smoothParam);
                yield return null;
            }
            gasbusLids[cannonIndex].localRotation = Quaternion.Lerp(startRot, endRot, 1f);
            gasbusLids[cannonIndex2].localRotation = Quaternion.Lerp(startRot2, endRot2, 1f);

            Vector3 endPosition = new Vector3(Random.Range(8f, 15f), 0f, Random.Range(8f, 15f));
            Vector3 endPosition2 = new Vector3(Random.Range(8f, 15f), 0f, Random.Range(8f, 15f));
            endPosition = transform.position + 20f * Vector3.up + Vector3.Scale(endPosition, gasbusCannonDirections[cannonIndex]);
            endPosition2 = transform.position + 20f * Vector3.up + Vector3.Scale(endPosition2, gasbusCannonDirections[cannonIndex2]);
            RaycastHit raycastHit;
            if (Physics.Raycast(endPosition, Vector3.down, out raycastHit))
            {
                endPosition = raycastHit.point;
                if (raycastHit.collider.tag == "Player")
                    endPosition += gasbusCannonDirections[cannonIndex];
            }
            if (Physics.Raycast(endPosition2, Vector3.down, out raycastHit))
            {
                endPosition2 = raycastHit.point;
                if (raycastHit.collider.tag == "Player")
                    endPosition2 += gasbusCannonDirections[cannonIndex2];
            }
            if (GasbusNumber() != 2)
            {
                // areLidsOpen records that the stage ended with the lids still open, so the block
                // after the loop doesn't flip them a second time.
                areLidsOpen = true;
                break;
            }
            StartCoroutine(CreateGasbus(gasbusStartPositions[cannonIndex].position, endPosition));
            StartCoroutine(CreateGasbus(gasbusStartPositions[cannonIndex2].position, endPosition2));
            for (float i = 0f; i < 7f; i += Time.deltaTime)
            {
                if (GasbusNumber() != 2) break;
                yield return null;
            }
            if (GasbusNumber() != 2)
            {
                areLidsOpen = true;
                break;
            }
            for (float i = 0f; i < 1f; i += Time.deltaTime)
            {
                float smoothParam = InkedCurves.inkedCurves.fadeInSmoothSharp.Evaluate(i);
                gasbusLids[cannonIndex].localRotation = Quaternion.Lerp(endRot, startRot, smoothParam);
                gasbusLids[cannonIndex2].localRotation = Quaternion.Lerp(endRot2, startRot2, smoothParam);
                yield return null;
            }
            gasbusLids[cannonIndex].localRotation = Quaternion.Lerp(endRot, startRot, 1f);
            gasbusLids[cannonIndex2].localRotation = Quaternion.Lerp(endRot2, startRot2, 1f);
            if (GasbusNumber() != 2) break;
            yield return new WaitForSeconds(2f);
        }
        // Leaves the remaining lids open for the last stage. Indices still at -1 are skipped.
        if (!areLidsOpen)
        {
            for (float i = 0f; i < 1f; i += Time.deltaTime)
            {
                float smoothParam = InkedCurves.inkedCurves.fadeInSmoothSharp.Evaluate(i);
                if (cannonIndex != -1)
                    gasbusLids[cannonIndex].localRotation = Quaternion.Lerp(startRot, endRot, smoothParam);
                if (cannonIndex2 != -1)
                    gasbusLids[cannonIndex2].localRotation = Quaternion.Lerp(startRot2, endRot2, smoothParam);
                yield return null;
            }
            if (cannonIndex != -1)
                gasbusLids[cannonIndex].localRotation = Quaternion.Lerp(startRot, endRot, 1f);
            if (cannonIndex2 != -1)
                gasbusLids[cannonIndex2].localRotation = Quaternion.Lerp(startRot2, endRot2, 1f);
        }
        yield return new WaitForSeconds(3f);
        cannonIndex = -1;
        // Finds the first live cannon. The last stage fires only from it.
        for (int i = 0; i < 4; i++)
        {
            if (cannonIndex == -1 && !finalFightGasbusCannons[i].IsDone())
            {
                cannonIndex = i;
            }
        }
        // With one cannon left there is no lid motion. Each cycle is a 3-second spin, one gasbus
        // and 2 seconds of waiting, so a shot comes about every 5 seconds.
        while (GasbusNumber() == 1)
        {
            foreach (FinalFightGasbusCannon ffgc in finalFightGasbusCannons)
            {
                ffgc.SetCanBeDestroyed(false);
            }
            Vector3 startEuler = transform.eulerAngles;
            Vector3 endEuler = transform.eulerAngles + new Vector3(0f, 1530f, 0f);
            for (float i = 0f; i < 1f; i += Time.deltaTime / 3f)
            {
                float smoothParam = InkedCurves.inkedCurves.fadeInSharpSmooth.Evaluate(i);
                myRigidbody.MoveRotation(Quaternion.Euler(Vector3.Lerp(startEuler, endEuler, smoothParam)));
                yield return null;
            }
            myRigidbody.MoveRotation(Quaternion.Euler(Vector3.Lerp(startEuler, endEuler, 1f)));
            foreach (FinalFightGasbusCannon ffgc in finalFightGasbusCannons)
            {
                ffgc.SetCanBeDestroyed(true);
            }

            Vector3 endPosition = new Vector3(Random.Range(8f, 15f), 0f, Random.Range(8f, 15f));
            endPosition = transform.position + 20f * Vector3.up + Vector3.Scale(endPosition, gasbusCannonDirections[cannonIndex]);
            RaycastHit raycastHit;
            if (Physics.Raycast(endPosition, Vector3.down, out raycastHit))
            {
                endPosition = raycastHit.point;
                if (raycastHit.collider.tag == "Player")
                    endPosition += gasbusCannonDirections[cannonIndex];
            }
            StartCoroutine(CreateGasbus(gasbusStartPositions[cannonIndex].position, endPosition));

            yield return new WaitForSeconds(2f);
            if (GasbusNumber() != 1) break;
        }
        // Runs once the live-cannon count leaves 1.
        GasbusEnd();
    }

    /// <summary>
    /// Each gasbus lives about 14 seconds. It rises 30 units in 1 second, hangs for 2, drops in 1
    /// second to a point 1 unit below the target, and is then swapped for a floor version that
    /// stays for 10 seconds.
    /// </summary>
    private IEnumerator CreateGasbus(Vector3 startPos, Vector3 endPos)
    {
        endPos += 1f * Vector3.down;
        GameObject dummyBus = Instantiate(gasbusCannonPrefab, startPos, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f));
        forDestroy.Add(dummyBus);
        for (float i = 0f; i < 1f; i += Time.deltaTime)
        {
            dummyBus.transform.position = Vector3.Lerp(startPos, startPos + 30f * Vector3.up, i);
            yield return null;
        }
        yield return new WaitForSeconds(2f);
        for (float i = 0f; i < 1f; i += Time.deltaTime)
        {
            dummyBus.transform.position = Vector3.Lerp(startPos + 30f * Vector3.up, endPos, i);
            yield return null;
        }
        // Keeps the random yaw chosen when the airborne bus was spawned.
        GameObject floorBus = Instantiate(gasbusFloorPrefab, endPos, dummyBus.transform.rotation);
        forDestroy.Add(floorBus);
        forDestroy.Remove(dummyBus);
        Destroy(dummyBus);
        yield return new WaitForSeconds(10f);
        forDestroy.Remove(floorBus);
        Destroy(floorBus);
    }

    private int GasbusNumber()
    {
        int gasbusNumber = 0;
        foreach (FinalFightGasbusCannon ffgc in finalFightGasbusCannons)
        {
            if (!ffgc.IsDone()) gasbusNumber++;
        }
        return gasbusNumber;
    }

    private void GasbusEnd()
    {
        isDone = true;
        // Stops every running coroutine, including unfinished saw and gasbus spawners whose own
        // cleanup will now never run, so the loop below destroys what they left. EndAttack is
        // started afterwards, so it is not affected by the stop.
        StopAllCoroutines();
        foreach (GameObject gObj in forDestroy)
        {
            // Objects already destroyed compare equal to null through Unity's overloaded ==, so
            // they are skipped.
            if (gObj != null)
            {
                Destroy(gObj);
            }
        }
        StartCoroutine(EndAttack());
    }

    private IEnumerator EndAttack()
    {
        yield return new WaitForSeconds(3f);
        // Yielding on the nested coroutine makes Destroy wait until the 3-second dissolve has
        // finished.
        yield return StartCoroutine(InkedUtils.Dissolve(gameObject, 1f, 3f));
        Destroy(gameObject);
    }

    /// <summary>
    /// isDone becomes true only in GasbusEnd, at the start of the 3-second wait before the tower
    /// dissolves.
    /// </summary>
    public bool IsDone()
    {
        return isDone;
    }

    public bool IsBuzzsawDone()
    {
        return isBuzzsawDone;
    }

    public bool IsBurnerDone()
    {
        return isBurnerDone;
    }

    /// <summary>
    /// Catches projectiles that are still alive if the tower is destroyed in the middle of a stage.
    /// </summary>
    private void OnDestroy()
    {
        foreach (GameObject gObj in forDestroy)
        {
            if (gObj != null)
            {
                Destroy(gObj);
            }
        }
    }
}
