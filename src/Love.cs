/*
 * Exposes one Love character through static members set in Awake, so other scripts can teleport,
 * move, parent, show or hide it and fire its animations without holding a reference.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(LoveController))]
public class Love : MonoBehaviour
{
	public static bool isBusy;
	public static Transform loveTran;
	public static LoveController loveController;

	void Awake()
	{
		loveTran = transform;
		loveController = GetComponent<LoveController>();
	}

	void OnCollisionEnter(Collision collision)
	{
		// Interact with objects that have been painted
		if (collision.gameObject.GetComponent<DrawnObject>() != null)
		{
			// Only tagged drawn objects react: if they have a rigidbody they are pushed away from
			// Love, and then they are deleted.
			if (collision.gameObject.tag != "Untagged")
			{
				if (collision.rigidbody != null)
				{
					collision.rigidbody.AddExplosionForce(60000, transform.position, 5.0f, 0.1f, ForceMode.Force);
				}
				collision.gameObject.GetComponent<DrawnObject>().DeleteObject();
			}
		}
	}

	public static void Teleport(Vector3 newPosition)
	{
		loveTran.position = newPosition;
	}
	public static void Teleport(Transform newTransform)
	{
		// Copies the rotation as well as the position, unlike the Vector3 overload.
		loveTran.position = newTransform.position;
		loveTran.rotation = newTransform.rotation;
	}

	public static IEnumerator MoveToPosition(Vector3 newPosition, float moveSpeed)
	{
		// Speed is clamped to the range 0 to 1 and then scaled by 1.5, so a request of 2 becomes 1
		// and moves at 1.5.
		moveSpeed = Mathf.Clamp(moveSpeed, 0, 1);
		yield return loveController.StartCoroutine(loveController.MoveToPositionIE(newPosition, 1.5f * moveSpeed, false));
	}

	public static void SetParent(Transform newParent)
	{
		loveTran.SetParent(newParent);
	}

	public static void IdleScared()
	{
		loveTran.GetComponent<Animator>().SetTrigger("IdleScared");
	}

	public static void JumpTrigger()
	{
		loveTran.GetComponent<Animator>().SetTrigger("JumpTrigger");
	}
	public static void Invite()
	{
		loveTran.GetComponent<Animator>().SetTrigger("Invite");
	}
	public static void CryingOnFloor(bool isCrying)
	{
		loveTran.GetComponent<Animator>().SetBool("CryingOnFloor", isCrying);
	}

	public static void SetLoveVisible(bool isVisible)
	{
		// Covers every Renderer in Love's hierarchy, including one on Love itself.
		foreach(Renderer rend in loveTran.GetComponentsInChildren<Renderer>())
		{
			rend.enabled = isVisible;
		}
	}
}
