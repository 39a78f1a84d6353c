/*
 * Runs a scripted handcart chase. When Samuel enters triggerBounds he is made kinematic, loses
 * control and is parented to the cart's first snap target, and StartChase drives the cart forward
 * while buses spawned at each busSpawn drive toward their busTarget and shoot a sphere at him.
 * Update watches the trigger and skip boxes, breaks the planks when the cart gets near them, and
 * feeds bus speed to the engine sound; FixedUpdate pins Samuel and the buddy to the cart. Near the
 * end StartChase launches BuddyMovement, and once the cart has slowed it releases Samuel.
 * ResetPuzzle destroys spawned objects, restores the cart and stops every coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMOD;
using FMOD.Studio;
using FMODUnity;


public class TheChasePuzzle : MonoBehaviour
{

  /// <summary>
  /// Each position offset is added to this object's position; each dimension is the full size of
  /// its box.
  /// </summary>
  public Vector3 triggerPosition, triggerDimensions, buddyPositionOffset, cartEndPositionOffset,
    busStopSpawnTriggerPositionOffset;

  public SnapOnCart cart;
  public Transform[] busSpawn;
  public Transform[] busTarget;
  public GameObject busPrefab, spherePrefab, planks, planksBrokenPrefab;

  public float sphereShotDelay = 4f;
  public float sphereSpeed = 5f;
  public StudioEventEmitter chaseEvent;
  [Header("Skip to end bounds")]
  public Vector3 skipEndTriggerPosition;
  public Vector3 skipEndTriggerDimensions = new Vector3(10, 2, 10);
  [Header("Skip to start bounds")]
  public Vector3 skipStartTriggerPosition;
  public Vector3 skipStartTriggerDimensions = new Vector3(10, 2, 10);

  public Transform buffaloHerdParent;

  [FMODUnity.EventRef]
  public string soundClip1 = "event:/Inked/Act 2/Desert/Bridge/Bridge hit";
  [FMODUnity.EventRef]
  public string soundClip2 = "event:/Inked/Act 2/Desert/Mine cart/Mine cart hit";
  [FMODUnity.EventRef]
  public string soundClipGun = "event:/Inked/Act 2/Desert/Gunshot/Gunshot";

  /// <summary>
  /// The boxes are built once in Start, so moving this object afterwards does not move them.
  /// </summary>
  Bounds triggerBounds;
  Bounds skipToEndBounds;
  Bounds skipToStartBounds;
  bool isDoneTrigger = false;
  bool isDone = false;
  /// <summary>
  /// bus, sphere and sphereAimStarted share indices with busSpawn, and busTarget is read at the
  /// same indices, so it must be at least as long as busSpawn.
  /// </summary>
  GameObject[] bus;
  GameObject[] sphere;
  bool[] sphereAimStarted;
  /// <summary>
  /// These are captured in Start. ResetPuzzle uses them to put the cart and rail back, and
  /// FixedUpdate uses them to measure how far the cart has travelled.
  /// </summary>
  Vector3 startCartPosition, startCartRailPosition;
  /// <summary>
  /// This is true from the trigger until StartChase hands control back, and it gates the pinning,
  /// ramp and bus-sound work done each frame.
  /// </summary>
  bool isOnHandcart = false;
  bool isBuddyDone = false;
  bool isSkippedToStart = false;
  GameObject planksBroken;


  void Start()
  {
    // Cart
    startCartPosition = cart.transform.position;
    startCartRailPosition = cart.rail.transform.position;

    // Bounds
    triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
    bus = new GameObject[busSpawn.Length];
    sphere = new GameObject[busSpawn.Length];
    sphereAimStarted = new bool[busSpawn.Length];

    // Skip bounds
    skipToEndBounds = new Bounds(transform.position + skipEndTriggerPosition, skipEndTriggerDimensions);
    skipToStartBounds = new Bounds(transform.position + skipStartTriggerPosition, skipStartTriggerDimensions);
  }


  void Update()
  {
    // Activate puzzle when collided
    if (!isDoneTrigger && triggerBounds.Contains(Samuel.samuelTran.position))
    {
      // The trigger fires once per reset. Making Samuel kinematic and parenting him lets the cart
      // carry him while his controls are off.
      isDoneTrigger = true;
      isOnHandcart = true;
      Samuel.samuelRigid.isKinematic = true;
      Samuel.samuelController.CanControl(false);
      Samuel.samuelTran.SetParent(cart.snappedOnTargetTransforms[0]);
      chaseEvent.Play();
      StartCoroutine(StartChase());
    }

    // Increase duration
    if (isOnHandcart)
    {
      // This runs every frame during the ride, so ramps drawn mid-chase are caught as well.
      foreach (DrawnObject drawnObject in DrawnObjects.drawnObjects.GetComponentsInChildren<DrawnObject>())
        if (drawnObject.drawnObjectType == Sketch.SketchType.Ramp)
          drawnObject.GetComponent<Rigidbody>().mass = 10000;
      Sketch sketch = FindObjectOfType<Sketch>();
      if (sketch)
        sketch.extendersShowDelay = -1;
    }

    if (!isDone && !isOnHandcart && skipToEndBounds.Contains(Samuel.samuelTran.position))
    {
      // Entering the end box while not riding marks the chase done and moves the cart 15 units
      // along world forward beyond the end offset.
      isDone = true;
      cart.transform.position = transform.position + cartEndPositionOffset + 15 * Vector3.forward;
    }

    // Skip to start
    if (Time.time > 0.2f && !isSkippedToStart && !isOnHandcart && skipToStartBounds.Contains(Samuel.samuelTran.position))
    {
      // The Time.time guard ignores the start box during the first 0.2 seconds of play. After
      // that, entering the box once puts the buddy on the cart and hides and silences the whole
      // buffalo herd.
      isSkippedToStart = true;
      Buddy.Teleport(transform.position + buddyPositionOffset);
      Buddy.SetParent(cart.transform);
      foreach (BuffaloBus buffalo in buffaloHerdParent.GetComponentsInChildren<BuffaloBus>())
      {
        buffalo.gameObject.SetActive(false);
        buffalo.StopSound();
      }
    }

    // Planks
    if (planksBroken == null && Vector3.Distance(cart.transform.position, planks.transform.position) < 2.5f)
    {
      // A null planksBroken doubles as the not-yet-broken flag. Within 2.5 units the intact planks
      // are swapped for a broken copy, whose pieces are pushed apart by an explosion force of 2000
      // with radius 10, centred on the copy.
      planks.SetActive(false);
      planksBroken = (GameObject)Instantiate(planksBrokenPrefab, planks.transform.position, planks.transform.rotation);
      planksBroken.SetActive(true);
      foreach (Rigidbody plank in planksBroken.GetComponentsInChildren<Rigidbody>())
        plank.AddExplosionForce(2000, planksBroken.transform.position, 10);
      RuntimeManager.PlayOneShot(soundClip1, planksBroken.transform.position);
      RuntimeManager.PlayOneShot(soundClip2, planksBroken.transform.position);

    }

    // Override bus engine parameter based on the velocity
    if (isOnHandcart)
      for (int i = 0; i < bus.Length; i++)
        if (bus[i] != null && bus[i].GetComponent<Bus>() != null)
        {

          // The engine value is squared speed times 6; for example, a bus moving at 2 units per
          // second gives 4 × 6 = 24.
          bus[i].GetComponent<Bus>().OverrideBusParam(bus[i].GetComponent<Rigidbody>().velocity.sqrMagnitude * 6f);
        }

  }


  void FixedUpdate()
  {
    // Keep samuel at cart to avoid small physics errors
    if (Samuel.isAlive && isOnHandcart)
    {
      // Because Samuel is parented to the snap target, zeroing his local pose puts him exactly on
      // it at every physics step.
      Samuel.samuelTran.localPosition = Vector3.zero;
      Samuel.samuelTran.localRotation = Quaternion.identity;
    }

    // Replace buddy correctly
    if (isOnHandcart)
      Buddy.Teleport(transform.position + buddyPositionOffset + (cart.transform.position - startCartPosition));
  }

  IEnumerator StartChase()
  {
    // Replace buddy correctly
    Buddy.Teleport(transform.position + buddyPositionOffset);
    // Parenting makes the buddy ride with the cart, and FixedUpdate also re-teleports it each step
    // by the cart's offset from its Start position.
    Buddy.SetParent(cart.transform);

    // The first phase gives about five seconds of forward input at the cart's current speed.
    for (float i = 0; i < 5; i += Time.deltaTime)
    {
      cart.SimulateMove(Vector2.up);
      yield return null;
    }

    // Cart speed up
    float oldCameraSpeed = CameraFollow.cameraFollow.followSpeedParam;
    // The camera follows faster during the chase, and the old value is restored once the cart has
    // slowed.
    CameraFollow.cameraFollow.followSpeedParam = 3;
    float startCartSpeed = cart.cartSpeedParam;
    // i grows by 0.2 per second, so the speed parameter ramps from its current value to 10 over
    // about five seconds, and RecalculateSpeed applies each step.
    for (float i = 0; i < 1; i += 0.2f * Time.deltaTime)
    {
      cart.SimulateMove(Vector2.up);
      cart.cartSpeedParam = Mathf.Lerp(startCartSpeed, 10, i);
      cart.RecalculateSpeed();
      yield return null;
    }
    // The main phase lasts until Samuel is within 7 units of the end point. Each frame it keeps
    // forward input on, maintains every bus slot and may start the buddy sequence.
    while (Vector3.Distance(Samuel.samuelTran.position, transform.position + cartEndPositionOffset) > 7f)
    {
      cart.SimulateMove(Vector2.up);

      // Spawn and move all buses with spheres
      for (int i = 0; i < busSpawn.Length; i++)
      {
        // Spawn bus
        if (bus[i] == null || !bus[i].activeInHierarchy)
        {
          // A slot is refilled whenever it is empty or its bus has been deactivated, so each
          // busSpawn always supplies a fresh bus during the chase.
          bus[i] = (GameObject)Instantiate(busPrefab);
          bus[i].transform.position = busSpawn[i].position;

          // Start Bus
          bus[i].GetComponent<Bus>().stopWhenOvershootTarget = false;
          bus[i].GetComponent<Bus>().StartBus(busTarget[i].position, true);

          // Spawn sphere
          sphere[i] = (GameObject)Instantiate(spherePrefab);
          // The sphere sits 1.5 units above the bus, hidden, kinematic and without a collider
          // until AimSphere fires it. Clearing sphereAimStarted gives the new bus its own aim.
          sphere[i].transform.SetParent(bus[i].transform);
          sphere[i].transform.position = bus[i].transform.position + 1.5f * Vector3.up;
          sphere[i].GetComponent<Collider>().enabled = false;
          sphere[i].GetComponent<Rigidbody>().isKinematic = true;
          sphere[i].transform.localScale = 0.2f * Vector3.one;
          sphere[i].SetActive(false);
          sphereAimStarted[i] = false;
        }

        // Wait with the sphere aiming until the bus has halt
        if (!bus[i].GetComponent<Bus>().IsCrashed())
        {
          // Within 15 units of its target the bus slows to 1.03 and starts aiming once; farther
          // away it drives at 3. Crashed buses are skipped.
          if (Vector3.Distance(bus[i].transform.position, busTarget[i].position) < 15f)
          {
            bus[i].GetComponent<Bus>().busSpeedParam = 1.03f;
            if (!sphereAimStarted[i])
            {
              sphereAimStarted[i] = true;
              StartCoroutine(AimSphere(bus[i], sphere[i]));
            }
          }
          else
            bus[i].GetComponent<Bus>().busSpeedParam = 3f;
        }

      }

      // The logic to move buddy when almost at the end
      if (!isBuddyDone && Vector3.Distance(Samuel.samuelTran.position, transform.position + cartEndPositionOffset) < 70)
      {
        // The buddy sequence starts once, 70 units from the end. Setting isBuddyDone also stops
        // any AimSphere that has not yet fired.
        isBuddyDone = true;
        StartCoroutine(BuddyMovement());
      }

      yield return null;
    }

    // Cart decrease
    for (float i = 0; i < 1; i += 0.3f * Time.deltaTime)
    {
      // i grows by 0.3 per second, so the speed falls from 10 to 0 over about 3.3 seconds.
      cart.SimulateMove(Vector2.up);
      cart.cartSpeedParam = Mathf.Lerp(10, 0, i);
      cart.RecalculateSpeed();
      yield return null;
    }
    CameraFollow.cameraFollow.followSpeedParam = oldCameraSpeed;

    // Let go of samuel
    isDone = true;
    // Clearing isOnHandcart ends the FixedUpdate pinning and the per-frame ramp and bus-sound
    // work.
    isOnHandcart = false;
    Samuel.samuelRigid.isKinematic = false;
    Samuel.samuelController.CanControl(true);
    Samuel.samuelTran.SetParent(null);
  }

  /// <summary>
  /// Rotates the bus's revolver (the first child of its first child) over sphereShotDelay seconds
  /// and waits two more. The sphere is fired only if god mode is off, the buddy sequence has not
  /// started, the bus still exists and is not crashed, the sphere exists, and Samuel is within 10
  /// units; contact then kills him.
  /// </summary>
  IEnumerator AimSphere(GameObject busObject, GameObject sphereObject)
  {
    // Wait before the bus starts rotating
    yield return new WaitForSeconds(2f);

    // Bus revolver
    Transform busRevolver = busObject.transform.GetChild(0).GetChild(0);

    // Aim-animation
    Quaternion finalRotation = Quaternion.LookRotation(busRevolver.position - Samuel.samuelTran.position);
    // Setting the world rotation briefly and reading localRotation back converts the LookRotation
    // result into the parent's space, and the original rotation is then restored so the lerp below
    // can animate it.
    Quaternion originalRotation = busRevolver.rotation;
    busRevolver.rotation = finalRotation;
    finalRotation = busRevolver.localRotation;
    busRevolver.rotation = originalRotation;
    // A step of deltaTime divided by sphereShotDelay makes the aim take sphereShotDelay seconds, 4
    // at the default. The lerp starts from identity, not from the current local rotation.
    for (float i = 0; i < 1 && busRevolver != null; i += Time.deltaTime / sphereShotDelay)
    {
      busRevolver.localRotation = Quaternion.Lerp(Quaternion.identity, finalRotation, i);
      yield return null;
    }

    yield return new WaitForSeconds(2f);

    // Shot a bullet if Samuel is not hidden from bus
    if (!Cheats.useGodMode && !isBuddyDone && busObject != null && !busObject.GetComponent<Bus>().IsCrashed()
        && sphereObject != null && Vector3.Distance(sphereObject.transform.position, Samuel.samuelTran.position) < 10)
    {
      // Once parented to the cart, the sphere closes on Samuel at sphereSpeed units per second. If
      // the gap ever grows past 10, the shot is dropped without harm.
      sphereObject.transform.SetParent(cart.transform);
      sphereObject.SetActive(true);
      RuntimeManager.PlayOneShot(soundClipGun, CameraFollow.cameraFollow.transform.position);
      while (Vector3.Distance(sphereObject.transform.position, Samuel.samuelTran.position) > 1)
      {
        sphereObject.transform.position = Vector3.MoveTowards(sphereObject.transform.position,
        Samuel.samuelTran.position, sphereSpeed * Time.deltaTime);
        if (Vector3.Distance(sphereObject.transform.position, Samuel.samuelTran.position) > 10)
          yield break;
        yield return null;
      }
      // Within 1 unit Samuel dies; the sphere becomes physical and is destroyed 2 seconds later,
      // and Samuel is unparented from the cart.
      Samuel.SamDie(SamuelDeathType.Spikes);
      sphereObject.GetComponent<Rigidbody>().isKinematic = false;
      Destroy(sphereObject, 2f);
      Samuel.samuelTran.SetParent(null);
    }
  }

  public bool IsDone()
  {
    return isDone;
  }

  /// <summary>
  /// Passing true keeps the cart where it is and marks both the chase and its trigger done. Passing
  /// false returns the cart and rail to their Start positions at speed 2 and re-allows the buddy
  /// sequence. StopAllCoroutines at the end halts any running chase, aim or buddy coroutine.
  /// </summary>
  public void ResetPuzzle(bool newIsDone)
  {
    Samuel.samuelTran.SetParent(null);
    isDone = newIsDone;
    isDoneTrigger = newIsDone;
    chaseEvent.Stop();
    for (int i = 0; i < busSpawn.Length; i++)
    {
      if (bus[i] != null)
      {
        Destroy(bus[i]);
        bus[i] = null;
      }
      if (sphere[i] != null)
      {
        Destroy(sphere[i]);
        sphere[i] = null;
      }
    }
    if (!newIsDone)
    {
      // Reset cart position
      cart.rail.transform.position = startCartRailPosition;
      cart.transform.position = startCartPosition;
      cart.RecalculateProgress();
      cart.cartSpeedParam = 2;
      cart.RecalculateSpeed();

      isBuddyDone = false;
    }
    if (isOnHandcart)
    {
      // When reset mid-ride, the buddy goes back to its start offset on the cart.
      Buddy.Teleport(transform.position + buddyPositionOffset);
      Buddy.SetParent(cart.transform);
      isOnHandcart = false;
    }
    planks.SetActive(true);
    if (planksBroken != null)
    {
      Destroy(planksBroken);
      planksBroken = null;
    }
    StopAllCoroutines();
  }

  /// <summary>
  /// This is the cutscene near the end of the chase. It widens the camera, enters cutscene mode,
  /// blocks checkpoint restarts and drawing, deletes drawn objects and summons the buddy. Then, at
  /// half time scale, it lifts the rail and lowers it again before restoring everything.
  /// </summary>
  IEnumerator BuddyMovement()
  {
    // Camera
    CameraFollow.SetTargetOffset(new Vector3(0, 0, 10));
    CameraFollow.cameraFollow.SetCameraSize(12);

    yield return new WaitForSeconds(2);

    // Description
    InkedUI.ToggleCutsceneFade(true);
    InkedUI.SetCanRestartCheckpoint(false);
    Samuel.samuelController.CanDraw(false);


    DrawnObjects.DeleteAllObjects();
    Buddy.Summon();

    // WaitForSeconds and the deltaTime loops below run on scaled time, so at 0.5 each wait and
    // rail move takes twice as long in real time.
    Time.timeScale = 0.5f;
    yield return new WaitForSeconds(1f);

    // Rail up
    for (float i = 0; i < 1; i += Time.deltaTime)
    {
      // Adding deltaTime while i counts deltaTime up to 1 raises the rail by about one unit in
      // total, and the lowering loop mirrors this.
      cart.rail.transform.position += Vector3.up * Time.deltaTime;
      yield return null;
    }

    yield return new WaitForSeconds(3);

    // Rail down
    for (float i = 0; i < 1; i += Time.deltaTime)
    {
      cart.rail.transform.position += Vector3.down * Time.deltaTime;
      yield return null;
    }

    yield return new WaitForSeconds(1f);
    Time.timeScale = 1f;

    CameraFollow.cameraFollow.ResetCameraSize();
    InkedUI.ToggleCutsceneFade(false);
    InkedUI.SetCanRestartCheckpoint(true);
    Samuel.samuelController.CanDraw(true);
  }
}
