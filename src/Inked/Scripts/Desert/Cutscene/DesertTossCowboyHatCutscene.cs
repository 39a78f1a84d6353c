/*
 * Plays a one-time hat-toss scene once Samuel enters a box-shaped trigger. It works like a polled
 * box check followed by a walk to samuelMainTransform, a hidden-Samuel animation and a reset onto
 * the mark. Here the walk is forced, the length comes from cutsceneDuration, and at the end
 * Samuel's own hat is shown again while the cutscene hat is hidden.
 */
using UnityEngine;
using System.Collections;

public class DesertTossCowboyHatCutscene : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;

    public Transform samuelMainTransform;
    public Transform hatTransform;
    public GameObject[] cutsceneObjects;
    public float cutsceneDuration;

    private Bounds triggerBounds;

    private void Start()
    {
        foreach (GameObject cutsceneObject in cutsceneObjects)
        {
            cutsceneObject.SetActive(false);
        }
        
        // The box is centred at this object's position plus triggerPosition and has the full size
        // triggerDimensions.
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        StartCoroutine(CheckTrigger());
    }

    private IEnumerator CheckTrigger()
    {
        while (!triggerBounds.Contains(Samuel.samuelTran.position))
        {
            yield return null;
        }
        
        Samuel.samuelController.CanControl(false);
        InkedUI.ToggleCutsceneFade(true);
        InkedUI.SetCanRestartCheckpoint(false);
        DrawnObjects.DeleteAllObjects();
        Samuel.samuelController.CanDraw(false);
        
        Vector3 finalSamPos = samuelMainTransform.position;
        finalSamPos.y = Samuel.samuelTran.position.y;
        // Walking is forced only for this approach and switched off as soon as Samuel arrives.
        Samuel.samuelController.ForceWalk(true);
        yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(finalSamPos, 1f, false));
        Samuel.samuelController.ForceWalk(false);
        finalSamPos.y = Samuel.samuelTran.position.y;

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
        // If the hat's parent has more than one child, the child at index 1 is hidden. A hat
        // cloned under that parent is added after its existing children.
        if (Samuel.hat.transform.parent.childCount > 1)
        {
            Samuel.hat.transform.parent.GetChild(1).gameObject.SetActive(false);
        }

        foreach (GameObject cutsceneObject in cutsceneObjects)
        {
            cutsceneObject.SetActive(true);
        }

        GetComponent<Animator>().SetTrigger("Act2TossCowboyHat");
        // Together with the 0.5-second wait after it, Samuel is hidden for exactly
        // cutsceneDuration; for example, 10 gives 9.5 + 0.5.
        yield return new WaitForSeconds(cutsceneDuration - 0.5f);
        Samuel.CutsceneIdle();
        yield return new WaitForSeconds(0.5f);
        Samuel.SetSamuelVisible(true);

        Samuel.samuelController.CanControl(true);
        InkedUI.ToggleCutsceneFade(false);
        InkedUI.SetCanRestartCheckpoint(true);
        Samuel.samuelController.CanDraw(true);

        Samuel.samuelTran.position = samuelMainTransform.position + 0.5284396f * Vector3.down;
        Samuel.samuelTran.rotation = samuelMainTransform.rotation;
        
        // Shows the original hat again and hides the cutscene hat, so only one hat is visible.
        Samuel.hat.SetActive(true);
        hatTransform.gameObject.SetActive(false);

        foreach (GameObject cutsceneObject in cutsceneObjects)
        {
            cutsceneObject.SetActive(false);
        }
    }
}
