/*
 * Water visuals and a looping sound follow two SnapOnDoor progress values. One door decides
 * whether two streams flow and how wide they are; the other decides whether the pool settles at a
 * middle or a top height. Start records the starting pool position and stream scales, collapses
 * the streams and starts the sound attached to the player. Update eases each value toward its
 * target every frame, while ResetPuzzle sets door progress and snaps the same targets directly.
 * OnDestroy stops and releases the sound.
 */
using UnityEngine;

public class InsidePoolDamOpenPuzzle : MonoBehaviour
{
    public Transform waterTransform;
    public Transform waterDoorFloor;
    public Transform waterDoorFall;

    public float waterMiddleYOffset;
    public float waterTopYOffset;

    public SnapOnDoor doorWaterSource;
    public SnapOnDoor doorHole;

    public Transform aquaductWater;

    private Vector3 startWaterPosition;
    private Vector3 startDoorWaterFloorScale;
    private Vector3 startDoorWaterFallScale;

    private FMOD.Studio.EventInstance soundEvent;
    
    private FMOD.Studio.ParameterInstance soundParam;

    [FMODUnity.EventRef]
    public string soundClip = "event:/Inked/Act 1/Water/Water pouring loop";

    // Use this for initialization
    void Start ()
    {
        startWaterPosition = waterTransform.position;
        startDoorWaterFloorScale = waterDoorFloor.localScale;
        startDoorWaterFallScale = waterDoorFall.localScale;

        // A zero x-scale hides the streams until the source door opens. The recorded start scales
        // remain the full-width reference.
        waterDoorFloor.localScale = Vector3.Scale(waterDoorFloor.localScale, new Vector3(0.0f, 1.0f, 1.0f));
        waterDoorFall.localScale = Vector3.Scale(waterDoorFall.localScale, new Vector3(0.0f, 1.0f, 1.0f));

        soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClip);
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent, Samuel.samuelTran, Samuel.samuelRigid);
        // "End" is 1 while the source door is shut and 0 while it is open. Update rewrites it
        // every frame, and ResetPuzzle sets it to 1 until the next Update.
        soundEvent.getParameter("End", out soundParam);
        soundParam.setValue(1.0f);
        soundEvent.start();
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Below the 0.1 threshold the streams shrink back to zero width and the pool level is left
        // where it is.
        if(doorWaterSource.GetProgress() > 0.1f)
        {
            soundParam.setValue(0.0f);

            // Stream width is proportional to door progress. Progress 0.5 on a start x-scale of 2
            // targets 1.0, which is reached from zero in one second at 1 unit per second.
            var currentDoorWaterFloorScale = new Vector3(doorWaterSource.GetProgress() * startDoorWaterFloorScale.x, startDoorWaterFloorScale.y, startDoorWaterFloorScale.z);
            var currentDoorWaterFallScale = new Vector3(doorWaterSource.GetProgress() * startDoorWaterFallScale.x, startDoorWaterFallScale.y, startDoorWaterFallScale.z);

            waterDoorFloor.localScale = Vector3.MoveTowards(waterDoorFloor.localScale, currentDoorWaterFloorScale, Time.deltaTime);
            waterDoorFall.localScale = Vector3.MoveTowards(waterDoorFall.localScale, currentDoorWaterFallScale, Time.deltaTime);
        
            // While the hole door is below 0.9, the pool is held at the middle height, falling
            // toward it at 1 unit per second from above or rising at 0.5. From 0.9 up, the pool
            // heads for the top height instead.
            if(doorHole.GetProgress() < 0.9f)
            {
                if(waterTransform.position.y > startWaterPosition.y + waterMiddleYOffset)
                {
                    waterTransform.position = Vector3.MoveTowards(waterTransform.position, startWaterPosition + waterMiddleYOffset * Vector3.up, Time.deltaTime);
                }
                else
                {
                    waterTransform.position = Vector3.MoveTowards(waterTransform.position, startWaterPosition + waterMiddleYOffset * Vector3.up, 0.5f * Time.deltaTime);
                }
            }
            else
            {
                // The first 1.5 units above the middle rise at 0.15 per second, 10 s in all, and
                // the rest at 0.5. With the top 3.5 above the middle, the last 2 units take 4 s.
                if(waterTransform.position.y < startWaterPosition.y + waterMiddleYOffset + 1.5f)
                {
                    waterTransform.position = Vector3.MoveTowards(waterTransform.position, startWaterPosition + waterTopYOffset * Vector3.up, 0.15f * Time.deltaTime);
                }
                else
                {
                    waterTransform.position = Vector3.MoveTowards(waterTransform.position, startWaterPosition + waterTopYOffset * Vector3.up, 0.5f * Time.deltaTime);
                }
            }
        }
        else
        {
            soundParam.setValue(1.0f);

            var currentDoorWaterFloorScale = new Vector3(0.0f, startDoorWaterFloorScale.y, startDoorWaterFloorScale.z);
            var currentDoorWaterFallScale = new Vector3(0.0f, startDoorWaterFallScale.y, startDoorWaterFallScale.z);

            waterDoorFloor.localScale = Vector3.MoveTowards(waterDoorFloor.localScale, currentDoorWaterFloorScale, Time.deltaTime);
            waterDoorFall.localScale = Vector3.MoveTowards(waterDoorFall.localScale, currentDoorWaterFallScale, Time.deltaTime);
        }

        // This is checked whatever the doors' state. Once the pool is within 0.1 of the top
        // height, the aqueduct grows toward unit scale at 0.1 per second, and nothing here shrinks
        // it again.
        if(Vector3.Distance(waterTransform.position, startWaterPosition + waterTopYOffset * Vector3.up) < 0.1f)
        {
            aquaductWater.localScale = Vector3.MoveTowards(aquaductWater.localScale, Vector3.one, 0.1f * Time.deltaTime);
        }
    }

    public void ResetPuzzle(float doorWaterSourceProgress, float doorHoleProgress)
    {
        soundParam.setValue(1.0f);

        doorWaterSource.SetProgress(doorWaterSourceProgress);
        doorHole.SetProgress(doorHoleProgress);
        
        if(doorWaterSource.GetProgress() > 0.1f)
        {
            var currentDoorWaterFloorScale = new Vector3(doorWaterSource.GetProgress() * startDoorWaterFloorScale.x, startDoorWaterFloorScale.y, startDoorWaterFloorScale.z);
            var currentDoorWaterFallScale = new Vector3(doorWaterSource.GetProgress() * startDoorWaterFallScale.x, startDoorWaterFallScale.y, startDoorWaterFallScale.z);

            waterDoorFloor.localScale = currentDoorWaterFloorScale;
            waterDoorFall.localScale = currentDoorWaterFallScale;
        
            if(doorHole.GetProgress() < 0.9f)
            {
                // Whatever the current level, the pool is placed at the middle height that Update
                // would settle on.
                if(waterTransform.position.y > startWaterPosition.y + waterMiddleYOffset)
                {
                    waterTransform.position = startWaterPosition + waterMiddleYOffset * Vector3.up;
                }
                else
                {
                    waterTransform.position = startWaterPosition + waterMiddleYOffset * Vector3.up;
                }
            }
            else
            {
                waterTransform.position = startWaterPosition + waterTopYOffset * Vector3.up;
            }
        }
        else
        {
            var currentDoorWaterFloorScale = new Vector3(0.0f, startDoorWaterFloorScale.y, startDoorWaterFloorScale.z);
            var currentDoorWaterFallScale = new Vector3(0.0f, startDoorWaterFallScale.y, startDoorWaterFallScale.z);

            waterDoorFloor.localScale = currentDoorWaterFloorScale;
            waterDoorFall.localScale = currentDoorWaterFallScale;

            // Unlike Update, which leaves the level alone while the source is shut, a reset
            // returns the pool to its starting position. The aqueduct scale is not touched.
            waterTransform.position = startWaterPosition;
        }
    }

    void OnDestroy()
    {
        if(soundEvent != null)
        {
            soundEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            soundEvent.release();
        }
    }
}
