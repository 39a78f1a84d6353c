/*
 * When Samuel enters a trigger box, this plays the cutscene where he takes the hat. Control and
 * drawing are locked, and he walks to a marker at his own height. He is then eased onto the
 * marker's position and facing for one second. He is hidden while the cutscene objects and the
 * TakeHatFromDead Animator trigger play. Afterwards he reappears at the marker with control back,
 * his own hat is shown and the scene's hat object is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TakeHatFromDeadCutscene : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public Transform samuelMainTransform;
    public Transform hatTransform;
    public GameObject[] cutsceneObjects;
    public float cutsceneDuration;

    private Bounds triggerBounds;

    void Start()
    {
        foreach (GameObject go in cutsceneObjects)
        {
            go.SetActive(false);
        }
        triggerBounds = new Bounds(transform.position+triggerPosition, triggerDimensions);
        StartCoroutine(CheckTrigger());
    }

    IEnumerator CheckTrigger()
    {
        while (!triggerBounds.Contains(Samuel.samuelTran.position))
        {
            yield return null;
        }

        InkedUI.ToggleCutsceneFade(true);
        InkedUI.SetCanRestartCheckpoint(false);
        DrawnObjects.DeleteAllObjects();
        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);
        // Walk to final position
        Vector3 finalSamPos = samuelMainTransform.position;
        // Keeping Samuel's current height makes the forced walk aim at a point level with where he
        // stands.
        finalSamPos.y = Samuel.samuelTran.position.y;
        Samuel.samuelController.ForceWalk(true);
        yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(finalSamPos, 1));
        Samuel.samuelController.ForceWalk(false);

        // Adjust position which necessary for doing the animation where he stands (eg sitting on chair)
        finalSamPos.y = Samuel.samuelTran.position.y;
        float i = 0;
        while (i < 1)
        {
            Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, finalSamPos, Time.deltaTime);
            Samuel.samuelTran.rotation = Quaternion.RotateTowards(Samuel.samuelTran.rotation, samuelMainTransform.rotation, 360*Time.deltaTime);
            yield return null;
            i += Time.deltaTime;
        }
        Samuel.CutsceneIdle();
        yield return new WaitForSeconds(0.5f);
        
        Samuel.SetSamuelVisible(false);
        foreach (GameObject go in cutsceneObjects)
        {
            go.SetActive(true);
        }
        GetComponent<Animator>().SetTrigger("TakeHatFromDead");
        // Together with the half-second waits around it, this keeps Samuel hidden for
        // cutsceneDuration in total before he is shown at the marker.
        yield return new WaitForSeconds(cutsceneDuration-0.5f);
        Samuel.CutsceneIdle();

        yield return new WaitForSeconds(0.5f);
        Samuel.SetSamuelVisible(true);
        Samuel.samuelController.CanControl(true);
        InkedUI.ToggleCutsceneFade(false);
        InkedUI.SetCanRestartCheckpoint(true);
        Samuel.samuelController.CanDraw(true);
        Samuel.samuelTran.position = samuelMainTransform.position + 0.5284396f*Vector3.down;
        Samuel.samuelTran.rotation = samuelMainTransform.rotation;
        Samuel.hat.SetActive(true);
        hatTransform.gameObject.SetActive(false);
        foreach (GameObject go in cutsceneObjects)
        {
            go.SetActive(false);
        }
    }
}
