/*
 * Kills Samuel, and can delete drawn objects, whenever they are inside a sphere or box around this
 * object. killAreaShape chooses which of the two tests is used. A coroutine checks every frame
 * while the component is enabled. Drawn objects are removed through DestroyDrawn, which waits a
 * delay set by the death type before calling DeleteObject.
 */
using System.Collections;
using UnityEngine;

public class KillArea : MonoBehaviour
{
    public KillAreaShape killAreaShape;
    [Tooltip("Radius of the area to kill.")]
    public float killRadius = 10f;
    [Tooltip("Dimensions of the area to kill.")]
    public Vector3 killDimensions = new Vector3(10f, 2f, 10f);
    [Tooltip("How Samuel dies in the area.")]
    public SamuelDeathType killAreaType;
    [Tooltip("Destroy any DrawnObject that is inside the kill area.")]
    public bool destroyDrawnObject;

    private Bounds killBounds;

    private void OnEnable()
    {
        // Stopping first means enabling the component again never leaves two checking loops
        // running.
        StopAllCoroutines();
        StartCoroutine(CheckDistance());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator CheckDistance()
    {
        yield return null;

        while (true)
        {
            // Only the test that matches killAreaShape can pass, and the check repeats every frame
            // while Samuel stays inside.
            if (CheckSphere(Samuel.samuelTran.position) || CheckBox(Samuel.samuelTran.position))
            {
                Samuel.SamDie(killAreaType);
            }
            if (destroyDrawnObject)
            {
                // Every child of the DrawnObjects root is tested. An object that stays inside
                // starts a new DestroyDrawn coroutine each frame.
                for (int i = 0; i < DrawnObjects.drawnObjects.transform.childCount; i++)
                {
                    if (CheckSphere(DrawnObjects.drawnObjects.transform.GetChild(i).position) || CheckBox(DrawnObjects.drawnObjects.transform.GetChild(i).position))
                        StartCoroutine(DestroyDrawn(DrawnObjects.drawnObjects.transform.GetChild(i).gameObject));
                }
            }
            yield return null; 
        }
    }

    private IEnumerator DestroyDrawn(GameObject drawnObject)
    {
        // For ForestTree, the object's colliders become triggers, so nothing collides with it
        // physically during the 0.3 s delay. For InsideCollider there is a 0.5 s delay. Any other
        // type deletes in the same frame.
        if (killAreaType == SamuelDeathType.ForestTree)
        {
            if (drawnObject != null && drawnObject.GetComponent<DrawnObject>() != null)
            {
                foreach (Collider c in drawnObject.GetComponentsInChildren<Collider>())
                {
                    c.isTrigger = true;
                }
            }
            yield return new WaitForSeconds(.3f);
        }
        else if (killAreaType == SamuelDeathType.InsideCollider)
        {
            yield return new WaitForSeconds(.5f);
        }

        // Checked again after the delay, so an object already destroyed, for example by an earlier
        // coroutine, is skipped.
        if (drawnObject != null && drawnObject.GetComponent<DrawnObject>() != null)
        {
            drawnObject.GetComponent<DrawnObject>().DeleteObject();
        }
    }

    private bool CheckSphere(Vector3 target)
    {
        // The distance test is strict, so a point exactly at killRadius survives.
        return killAreaShape == KillAreaShape.Sphere && Vector3.Distance(target, transform.position) < killRadius;
    }

    private bool CheckBox(Vector3 target)
    {
        // The box is rebuilt on every call, so it follows the object if the object moves.
        killBounds = new Bounds(transform.position, killDimensions);
        return killAreaShape == KillAreaShape.Box && killBounds.Contains(target);
    }
}
