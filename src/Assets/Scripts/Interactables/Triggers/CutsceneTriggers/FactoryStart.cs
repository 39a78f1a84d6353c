/*
 * When the scene starts with Samuel within ten units of this object, this scripts his fall into
 * the level. Control and drawing are locked, and he is lerped to a fall marker over five seconds.
 * He is then placed at an exit marker, forced to walk to a final marker, and given control back.
 * The distance check runs after a 0.1 second delay; if Samuel is further away, the whole sequence
 * is skipped.
 */
using System.Collections;
using UnityEngine;

public class FactoryStart : MonoBehaviour
{
    public Transform samFallTransform;
    public Transform samExitTransform;
    public Transform samFinalTransform;

    void Start()
    {
        StartCoroutine(SamFall());
    }

    IEnumerator SamFall()
    {
        yield return new WaitForSeconds(0.1f);
        if (Vector3.Distance(Samuel.samuelTran.position, transform.position) > 10)
        {
            yield break;
        }

        InkedUI.SetCanRestartCheckpoint(false);
        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);
        // Camera follow speed is set to 5 for the fall and put back to 1 once it ends.
        CameraFollow.cameraFollow.followSpeedParam = 5;
        Samuel.ToggleFallingDown(true);
        float fallDuration = 5;
        Vector3 startPos = Samuel.samuelTran.position;
        float i = 0;
        while (i < 1)
        {
            // Velocity is zeroed every frame so physics does not fight the lerp. i advances by
            // deltaTime/5, so the move takes five seconds.
            Samuel.samuelRigid.velocity = Vector3.zero;
            Samuel.samuelTran.position = Vector3.Lerp(startPos, samFallTransform.position, i);
            yield return null;
            i += Time.deltaTime/fallDuration;
        }
        CameraFollow.cameraFollow.followSpeedParam = 1;

        Samuel.samuelTran.position = samExitTransform.position;
        Samuel.samuelTran.rotation = samExitTransform.rotation;
        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);
        Samuel.samuelController.ForceWalk(true);
        Samuel.ToggleFallingDown(false);

        yield return new WaitForSeconds(3);
        yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(samFinalTransform.position, 1));

        Samuel.samuelController.CanControl(true);
        Samuel.samuelController.CanDraw(true);
        Samuel.samuelController.ForceWalk(false);
        InkedUI.SetCanRestartCheckpoint(true);
    }
}
