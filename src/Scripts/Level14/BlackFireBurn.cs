/*
 * Disables the collider of any untagged object that enters this trigger.
 */
using UnityEngine;

public class BlackFireBurn : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
        if (other.gameObject.tag.Equals("Untagged"))
		{
            other.gameObject.GetComponent<Collider>().enabled=false;
        }
	}


}
