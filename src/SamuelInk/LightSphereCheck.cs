/*
 * Each frame, checks whether a YellowLight or YellowLightBonus collider lies within 0.5 units and
 * swaps between the lightOn and lightOff materials to match. IsIn exposes the result, which
 * TreeGrow polls.
 */
using UnityEngine;

public class LightSphereCheck : MonoBehaviour
{
    private bool isSphereIn;

    public Material lightOn;
    public Material lightOff;

    void Update()
    {
        bool tempSphereIn = false; 

        Collider[] hitColliders = Physics.OverlapSphere(transform.position, 0.5f);
        foreach (var hitCollider in hitColliders)
        {
            if (hitCollider.gameObject.tag.Equals("YellowLight") || hitCollider.gameObject.tag.Equals("YellowLightBonus"))
            {
                tempSphereIn = true;
            }
        }

        // The material is assigned only when the state changes, not on every frame.
        if(isSphereIn != tempSphereIn)
        {
            if(tempSphereIn)
            {
                gameObject.GetComponent<MeshRenderer>().material = lightOn;
            }
            else
            {
                gameObject.GetComponent<MeshRenderer>().material = lightOff;
            }

            isSphereIn = tempSphereIn;
        }

    }

    public bool IsIn()
    {
        return isSphereIn;
    }
}
