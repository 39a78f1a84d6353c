/*
 * Every half second, scans a fixed world-space box for fire objects more than 2 units away. Each
 * frame it turns and walks toward the last one found, at twice SpiderBig's speed. It stops walking
 * when no target is found or it is within 2 units.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpiderSmall : MonoBehaviour {

    public Vector3 boundsPositionWorld;
    public Vector3 boundsDimensionsWorld;
    private bool isFireNear;
    private Vector3 targetPosition;

	// Use this for initialization
	void Start () {
        StartCoroutine(CheckFire());
	}

    // Update is called once per frame
    void Update()
    {
        Walk();
        
    }

    IEnumerator CheckFire()
    {
        while (true)
        {
            // The flag is cleared before each scan, so the spider stops once no qualifying fire
            // remains. If several match, the last one sets the target.
            isFireNear = false;
            // The box ignores the spider's own position, and its full size is halved for
            // OverlapBox.
            Collider[] colliders = Physics.OverlapBox(boundsPositionWorld, boundsDimensionsWorld / 2);
            foreach (Collider col in colliders)
            {
                if (col.GetComponent<Fire>() != null || col.GetComponent<FireBurning>() != null)
                {

                    if(Vector3.Distance(col.gameObject.transform.position, this.transform.position) > 2)
                    {
                        targetPosition = col.gameObject.transform.position;
                        isFireNear = true; 
                    }
                }
            }
            yield return new WaitForSeconds(0.5f);
        }

    }

    void Walk()
    {
        if (isFireNear && Vector3.Distance(targetPosition, transform.position) > 2)
        {
            GetComponent<Animator>().SetBool("isWalking", true);

            // Uses the same steering as SpiderBig: it turns while the doubled angle is above 5 and
            // moves while it is under 60.
            float angle = 2 * GetAngle();
            if (Mathf.Abs(angle) > 5)
            {
                transform.Rotate(new Vector3(0, angle * Time.deltaTime, 0));
            }
            if (Mathf.Abs(angle) < 60)
            {
                transform.Translate(2 * transform.forward * Time.deltaTime, Space.World);
            }
        }
        else
        {
            GetComponent<Animator>().SetBool("isWalking", false);
        }
    }
    
    float GetAngle()
    {
        float angle = Vector3.Cross(transform.forward, targetPosition - transform.position).y;
        angle = Mathf.Sign(angle) * Vector3.Angle(transform.forward, targetPosition - transform.position);
        return angle;
    }
}
