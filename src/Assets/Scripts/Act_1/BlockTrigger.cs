/*
 * Reports blocked while any object whose tag begins with "Blue" stays in this trigger, clearing
 * one second after the last such contact.
 */
using UnityEngine;

public class BlockTrigger : MonoBehaviour
{
	private bool isBlocked;
	private float lastBlockTime;
	
	void Update ()
	{
		if(isBlocked && Time.time - lastBlockTime > 1.0f)
		{
			isBlocked = false;
		}
	}
	
	void OnTriggerStay(Collider other)
	{
		if(other.gameObject.tag.Substring(0, 4).Equals("Blue"))
		{
			isBlocked = true;
			lastBlockTime = Time.time;
		}
	}
	
	public bool IsBlocked()
	{
		return isBlocked;
	}
}
