/*
 * Exposes the buddy character through static members. Awake caches its transform and
 * BuddyController, and the action calls then set its position, parent or animator parameters, or
 * run movement coroutines on the controller. CancelBuddyAction first raises the cancelBuddyAction
 * event so subscribers can abort, then stops every coroutine on the controller and zeroes its move
 * override.
 */
using UnityEngine;
using System.Collections;

public class Buddy : MonoBehaviour 
{
	public static bool isBusy;
	public static Transform buddyTran;
	public static BuddyController buddyController;

	public delegate void CancelBuddyActionDelegate();
	public static event CancelBuddyActionDelegate cancelBuddyAction;

	void Awake()
	{
		buddyTran = transform;
		buddyController = GetComponent<BuddyController>();
	}
	
	//If buddy smashes a Drawn Object he will obliterate it
	void OnCollisionEnter(Collision collision) 
	{	
		// Only a DrawnObject with a tag other than Untagged is deleted. If it has a rigidbody, it
		// is first pushed away from the buddy with force 60000, radius 5 and upward modifier 0.1.
		if (collision.gameObject.GetComponent<DrawnObject>() != null && 
			collision.gameObject.tag != "Untagged")
		{
			if (collision.rigidbody != null)
				collision.rigidbody.AddExplosionForce(60000, transform.position, 5, 0.1f, ForceMode.Force);
			
			collision.gameObject.GetComponent<DrawnObject>().DeleteObject();
		}
	}

	//////////////////
	// ACTION CALLS //
	//////////////////

	public static void Teleport(Vector3 newPosition)
	{
		buddyTran.position = newPosition;
		// Zeroing velocity stops momentum from before the jump carrying on at the new spot.
		buddyTran.GetComponent<Rigidbody>().velocity = Vector3.zero;
	}

	public static void Teleport(Transform newTransform)
	{
		buddyTran.position = newTransform.position;
		buddyTran.rotation = newTransform.rotation;
		buddyTran.GetComponent<Rigidbody>().velocity = Vector3.zero;
	}

	/// <summary>
	/// Callers that yield on this resume only when the controller's move coroutine finishes.
	/// </summary>
	public static IEnumerator MoveToPosition(Vector3 newPosition, float moveSpeed)
	{
		// The speed is clamped to 0..1 and then scaled by 1.5, so an input of 2 becomes 1 and then
		// 1.5.
		moveSpeed = Mathf.Clamp01(moveSpeed);

		// This sets the new destination and moves him there until he gets it
		yield return buddyController.StartCoroutine(
			buddyController.MoveToPositionIE(newPosition, 1.5f*moveSpeed, false));
	}

	public static void SetParent(Transform newParent)
	{
		buddyTran.SetParent(newParent);
	}

	public static void SpherePush(bool isPushing)
	{
		buddyTran.GetComponent<Animator>().SetBool("SpherePush", isPushing);
	}

	public static void PullLever()
	{
		buddyTran.GetComponent<Animator>().SetTrigger("Lever");
	}

	public static void Summon()
	{
		buddyTran.GetComponent<Animator>().SetTrigger("Summon");
	}

	public static void CancelSummon()
	{
		buddyTran.GetComponent<Animator>().SetTrigger("CancelSummon");
	}

	public static void Point(bool direction)
	{
		if (direction)
			buddyTran.GetComponent<Animator>().SetTrigger("PointRight");
		else
			buddyTran.GetComponent<Animator>().SetTrigger("PointLeft");
	}

	public static void Wave()
	{
		buddyTran.GetComponent<Animator>().SetTrigger("Wave");
	}

	public static void Spinner(bool isOn, float param)
	{
		buddyTran.GetComponent<Animator>().SetBool("Spinner", isOn);
		buddyTran.GetComponent<Animator>().SetFloat("SpecialParam", param);
	}

	public static void CancelBuddyAction()
	{
		// Tell everyone  to cancel, like FinalFightFadeIn
		if (cancelBuddyAction != null)
			cancelBuddyAction();

		buddyController.StopAllCoroutines();
		buddyController.SetInputMoveOverride(Vector3.zero);
	}
}
