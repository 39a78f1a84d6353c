/*
 * Brings rain once three conditions hold: the fireplace is fully burning, both totems face yaw 0
 * within 1 degree, and Samuel has reached the first circle checkpoint twice while walking the
 * loop. CheckFire polls for these conditions; it then rains for 20 seconds and notifies
 * DeathValley and the emitter. A looping sound instance attached to Samuel has its End parameter
 * set to 5 while dry and to 0 while raining, and OnDestroy stops and releases it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMOD;
using FMOD.Studio;
using FMODUnity;


public class TotemPuzzle : MonoBehaviour
{

  public Transform totemTop, totemBottom;
  public PrologueRain rain;

  public Vector3[] circleCheckpointPosition, circleCheckpointDimensions;
  public BurnableObject firePlace;
  public StudioEventEmitter eventEmitter;
  /// <summary>
  /// circleIndex is the last checkpoint entered, and numberOfCircles counts arrivals at index 0
  /// from either neighbour.
  /// </summary>
  int circleIndex, numberOfCircles;
  Bounds[] circleBounds;

  FMOD.Studio.EventInstance soundEvent;
  FMOD.Studio.ParameterInstance soundParam;
  [FMODUnity.EventRef]
  public string soundClip = "event:/Inked/Act 2/Desert/Rain/Desert rain";


  void Start()
  {
    // Circles
    circleBounds = new Bounds[circleCheckpointPosition.Length];
    for (int i = 0; i < circleCheckpointPosition.Length; i++)
      circleBounds[i] = new Bounds(transform.position + circleCheckpointPosition[i], circleCheckpointDimensions[i]);

    rain.ToggleRain(false);
    StartCoroutine(CheckFire());

    // Sound
    soundEvent = RuntimeManager.CreateInstance(soundClip);
    RuntimeManager.AttachInstanceToGameObject(soundEvent, Samuel.samuelTran, Samuel.samuelRigid);
    soundEvent.getParameter("End", out soundParam);
    soundParam.setValue(5);
    soundEvent.start();
  }

  IEnumerator CheckFire()
  {
    while (!firePlace.IsAllBurning())
      yield return new WaitForSeconds(1f);

    while (true)
    {
      bool isDone = true;

      // Check if two totems point the right way
      if (!(totemTop.eulerAngles.y < 1f || totemTop.eulerAngles.y > 359f) ||
      !(totemBottom.eulerAngles.y < 1f || totemBottom.eulerAngles.y > 359f))
        isDone = false;

      // Check circles
      int circleIndexPlus = (circleIndex + 1) % circleCheckpointPosition.Length;
      // Adding Length before subtracting keeps the index non-negative: with 4 checkpoints at index
      // 0, minus is (0+4-1)%4 = 3 and plus is 1.
      int circleIndexMinus = (circleIndex + circleCheckpointPosition.Length - 1) % circleCheckpointPosition.Length;
      if (circleBounds[circleIndexPlus].Contains(Samuel.samuelTran.position))
      {
        circleIndex = circleIndexPlus;
        if (circleIndex == 0)
          numberOfCircles++;
      }
      if (circleBounds[circleIndexMinus].Contains(Samuel.samuelTran.position))
      {
        circleIndex = circleIndexMinus;
        if (circleIndex == 0)
          numberOfCircles++;
      }
      // Two arrivals at checkpoint 0 are needed, whichever way round the loop is walked.
      if (numberOfCircles < 2) isDone = false;

      if (isDone) break;
      yield return new WaitForSeconds(0.1f);
    }

    rain.ToggleRain(true);
    soundParam.setValue(0);
    DeathValley.OnRainFall();
    eventEmitter.SetParameter("Rain", 1f);

    // The rain and its sound parameter return to dry after 20 seconds.
    yield return new WaitForSeconds(20);
    rain.ToggleRain(false);
    soundParam.setValue(5);
  }


  // Clean up on destroy
  void OnDestroy()
  {
    if (soundEvent != null)
    {
      soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
      soundEvent.release();
    }
  }
}
