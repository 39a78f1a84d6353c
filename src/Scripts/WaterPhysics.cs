/*
 * Turns this water collider on only while ObjectsScript reports adding. Every 0.1 s it hands this
 * water's transform to each floating object in a box under the water.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterPhysics : MonoBehaviour
{
    Collider col;

    // Start is called before the first frame update
    void Start()
    {
        col = GetComponent<Collider>();
    }

    void OnEnable()
    {
        // Stopping first means enabling the object again never leaves two check loops running.
        StopAllCoroutines();
        StartCoroutine(CheckObjects());
    }

    // Update is called once per frame
    void Update()
    {
        if (!col.enabled && ObjectsScript.objectsScript.IsAdding())
        {
            col.enabled = true;
        }
        else if(col.enabled && !ObjectsScript.objectsScript.IsAdding())
        {
            col.enabled = false;
        }
    }

    IEnumerator CheckObjects()
    {
        yield return null;

        while (true)
        {
            // The box is centred half a unit below the water, axis-aligned, with a full size of 10
            // × scale.x by scale.y by 10 × scale.z. For example, scale (2, 1, 3) gives 20 × 1 ×
            // 30.
            Collider[] cols = Physics.OverlapBox(this.transform.position + 0.5f * Vector3.down, 0.5f * Vector3.Scale(this.transform.localScale, new Vector3(10f, 1f, 10f)));
            foreach (Collider col in cols)
            {
                // Objects are found through their attached rigidbody. A body with several
                // colliders in the box gets SetWater once for each of them.
                if (col.attachedRigidbody != null && col.attachedRigidbody.GetComponent<FloatingObject>() != null)
                {
                    col.attachedRigidbody.GetComponent<FloatingObject>().SetWater(this.transform);
                }
            }

            yield return new WaitForSeconds(0.1f);
        }
    }
}
