/*
 * Once the player has collected at least ten penhens and Samuel is alive, grounded and inside a
 * trigger box, this runs a scripted teleport. It waits out any pause and takes away control and
 * drawing. If Samuel is outside the inner edge box, it nudges him toward the object's centre. It
 * then plays a particle effect and places him at the portal exit as if he had walked through. Both
 * boxes are built once in Start from offsets relative to the object's position, so moving the
 * object afterwards does not move them. isDone keeps Update from starting the coroutine twice.
 */
using System.Collections;
using UnityEngine;

public class FinalFightCherryTeleport : MonoBehaviour
{
    public Portal portal;
    public GameObject particleSystemPrefab;
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public Vector3 triggerPositionEdge;
    public Vector3 triggerDimensionsEdge;

    private Bounds triggerBounds;
    private Bounds triggerBoundsEdge;
    private bool isDone;

    void Start()
    {
        triggerBounds = new Bounds(transform.position+triggerPosition, triggerDimensions);
        triggerBoundsEdge = new Bounds(transform.position+triggerPositionEdge, triggerDimensionsEdge);
    }

    void Update()
    {
        if (!isDone && RememberGameState.CollectedPenhens() >= 10 && triggerBounds.Contains(Samuel.samuelTran.position) && Samuel.isAlive && Samuel.samuelController.IsGrounded())
        {
            isDone = true;
            StartCoroutine(TeleportSam());
        }
    }

    public IEnumerator TeleportSam()
    {
        while (InkedUIMenu.IsPaused())
        {
            yield return null;
        }
        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);
        InkedUI.ToggleCutsceneFade(true);
        InkedUI.SetCanRestartCheckpoint(false);

        if (!triggerBoundsEdge.Contains(Samuel.samuelTran.position))
        {
            // Samuel goes a little bit to edge
            Vector3 towardCenter = (transform.position - Samuel.samuelTran.position).normalized;
            // Walks Samuel two units toward this object's position so he ends nearer the centre
            // before the effect plays; the coroutine waits for the walk to finish.
            yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(Samuel.samuelTran.position+2*towardCenter, 1, false));
        }
        yield return new WaitForSeconds(1);

        GameObject particleSystem = Instantiate(particleSystemPrefab, Samuel.samuelTran.position, Quaternion.identity);
        // The effect object is destroyed after ten seconds, while the sequence itself waits only
        // six before moving Samuel.
        Destroy(particleSystem, 10);
        yield return new WaitForSeconds(6);

        Samuel.samuelController.CanControl(true);
        Samuel.samuelController.CanDraw(true);
        Samuel.samuelController.ForceWalk(false);
        InkedUI.ToggleCutsceneFade(false);
        InkedUI.SetCanRestartCheckpoint(true);
        FakePortal();
    }

    private void FakePortal()
    {
        Samuel.samuelTran.position = portal.exitTransform.position;

        StartCoroutine(portal.TempClose());
        StartCoroutine(portal.DeactivateDelay());

        // The yaw difference between the portal and this object, plus 180 degrees, turns Samuel's
        // velocity and spin to match the exit. For example, with the portal at yaw 90 and this
        // object at yaw 0, both vectors turn by 270 degrees.
        float angleDifference = portal.gameObject.transform.eulerAngles.y - gameObject.transform.eulerAngles.y + 180;
        Samuel.samuelRigid.velocity = Quaternion.Euler(0, angleDifference, 0) * Samuel.samuelRigid.velocity;
        Samuel.samuelRigid.angularVelocity = Quaternion.Euler(0, angleDifference, 0) * Samuel.samuelRigid.angularVelocity;
        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.MoveToPosition(portal.exitTransform.position + portal.exitTransform.forward.normalized*1.5f, true);
    }
}
