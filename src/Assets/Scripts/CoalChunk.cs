/*
 * Polls a box around the object every half second for any collider that has a Fire or FireBurning
 * component. On the first hit it sets the burning flag and stops polling. It then spawns a fire
 * prefab as a child and sets that fire's FireBurning fields. Here the IBurnable start, extinguish
 * and nearest-fire members do nothing, and IsBurning reports the flag, which SpiderBig polls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoalChunk : MonoBehaviour, IBurnable
{
    public Vector3 burnAreaDimensions = Vector3.one;
    public Vector3 burnAreaPosition;
    public GameObject fireToInstantate;
    public Vector3 burningFirePosition;
    private bool isBurning = false;

	// Use this for initialization
	void Start ()
    {
        StartCoroutine(CheckForFires());
	}

    public IEnumerator CheckForFires()
    {
        while(true)
        {
            // OverlapBox takes half extents, so burnAreaDimensions is the full box size. The box
            // is offset in world axes and does not rotate with the object.
            Collider[] colliders = Physics.OverlapBox(transform.position + burnAreaPosition, burnAreaDimensions/2);
            foreach (Collider col in colliders)
            {
                if (col.gameObject.GetComponent<FireBurning>() != null || col.gameObject.GetComponent<Fire>() != null)
                {
                    isBurning = true;
                    StartCoroutine(BurnDown());
                    yield break;
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    public IEnumerator StartFire(int index)
    {
        yield return null;
    }

    public IEnumerator ExtinguishFire(int index)
    {
        yield return null;
    }

    public IEnumerator BurnDown()
    {
        // The fire is parented to this object, so burningFirePosition is a local offset that
        // follows the coal.
        GameObject fireInstantiated = (GameObject)Instantiate(fireToInstantate, transform);
        fireInstantiated.transform.localPosition = burningFirePosition;
        fireInstantiated.GetComponent<FireBurning>().fallDown = false;
        fireInstantiated.GetComponent<FireBurning>().canBurn = true;

        float i = 0;
        while(i<1)
        {
            yield return null;
            i += Time.deltaTime;
        }

    }

    public void ExtinguishAllFires()
    {
    }

    public int FindNearestFirePosition(Vector3 pos)
    {
        return 0;
    }

    public bool CanDrawFireInsideObject()
    {
        return true;
    }

    public bool IsBurning()
    {
        return isBurning;
    }
}
