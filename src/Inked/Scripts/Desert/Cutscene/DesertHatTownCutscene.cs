/*
 * Plays a one-time hat-town scene once Samuel's position falls inside a box-shaped trigger. Start
 * hides the scene props and starts a coroutine that polls the box every frame. When Samuel is
 * inside, the coroutine takes away control and drawing and walks and turns him onto
 * samuelMainTransform. It then hides him and runs the animated props for a fixed time. Afterwards
 * it hands control back, puts Samuel back on the mark and replaces his hat with a copy that shows
 * the cutscene hat's mesh and material.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;

public class DesertHatTownCutscene : MonoBehaviour
{
    /// <summary>
    /// Offset from this object's position to the trigger box centre; triggerDimensions is the box's
    /// full size, not its half-extents.
    /// </summary>
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;

    public Transform samuelMainTransform;
    public Transform hatTransform;
    public GameObject[] cutsceneObjects;

    private Bounds triggerBounds;
    
    private void Start()
    {
        foreach (GameObject cutsceneObject in cutsceneObjects)
        {
            cutsceneObject.SetActive(false);
        }
        
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        StartCoroutine(CheckTrigger());
    }

    private IEnumerator CheckTrigger()
    {
        // Polled once per frame, so the scene starts on the first frame Samuel's pivot is inside
        // the box and can fire only once.
        while (!triggerBounds.Contains(Samuel.samuelTran.position))
        {
            yield return null;
        }
        
        InkedUI.SetCanRestartCheckpoint(false);
        Samuel.samuelController.CanControl(false);
        InkedUI.ToggleCutsceneFade(true);
        DrawnObjects.DeleteAllObjects();

        Samuel.samuelController.CanDraw(false);
        
        // The target keeps Samuel's own height, so the walk is horizontal only; y is read again
        // after the walk because the walk may have changed it.
        Vector3 finalSamPos = samuelMainTransform.position;
        finalSamPos.y = Samuel.samuelTran.position.y;
        yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(finalSamPos, 1f, false));
        finalSamPos.y = Samuel.samuelTran.position.y;

        // One-second settle: moves at most one unit per second toward the mark and turns at up to
        // 360 degrees per second, so any remaining turn finishes within it.
        float i = 0f;
        while (i < 1f)
        {
            Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, finalSamPos, Time.deltaTime);
            Samuel.samuelTran.rotation = Quaternion.RotateTowards(Samuel.samuelTran.rotation,
                samuelMainTransform.rotation, 360f * Time.deltaTime);

            yield return null;
            i += Time.deltaTime;
        }

        Samuel.CutsceneIdle();
        yield return new WaitForSeconds(0.5f);
        Samuel.SetSamuelVisible(false);

        foreach (GameObject cutsceneObject in cutsceneObjects)
        {
            cutsceneObject.SetActive(true);
        }

        // Samuel stays hidden for 12.4 + 0.5 = 12.9 seconds after the trigger is set.
        GetComponent<Animator>().SetTrigger("Act2DesertTown");
        yield return new WaitForSeconds(12.4f);
        Samuel.CutsceneIdle();
        yield return new WaitForSeconds(0.5f);
        Samuel.SetSamuelVisible(true);

        Samuel.samuelController.CanControl(true);
        InkedUI.ToggleCutsceneFade(false);
        Samuel.samuelController.CanDraw(true);

        // Samuel is snapped straight onto the mark, lowered by a fixed amount, rather than walked
        // there.
        Samuel.samuelTran.position = samuelMainTransform.position + 0.5284396f * Vector3.down;
        Samuel.samuelTran.rotation = samuelMainTransform.rotation;

        Samuel.hat.SetActive(false);
        // The hat was disabled just before, so the clone under the same parent is created inactive
        // and has to be activated. It sits 0.07 units lower and then takes the cutscene hat's
        // skinned mesh and material as a static mesh.
        GameObject newHat = (GameObject)Instantiate(Samuel.hat, Samuel.hat.transform.parent);
        newHat.transform.position = Samuel.hat.transform.position + 0.07f * Vector3.down;
        newHat.transform.rotation = Samuel.hat.transform.rotation;
        newHat.SetActive(true);
        
        newHat.GetComponent<MeshFilter>().mesh = hatTransform.GetComponent<SkinnedMeshRenderer>().sharedMesh;
        newHat.GetComponent<MeshRenderer>().material = hatTransform.GetComponent<SkinnedMeshRenderer>().material;
        
        hatTransform.gameObject.SetActive(false);

        foreach (GameObject cutsceneObject in cutsceneObjects)
        {
            cutsceneObject.SetActive(false);
        }
        InkedUI.SetCanRestartCheckpoint(true);
    }
}
