/*
 * Drives one hand object through static calls. Awake stores this instance, its transform, its
 * animator and its pen in static fields, so Write and RemovePaper need Awake to have run, and they
 * act on whichever instance woke last. Each call sets the pen's visibility and an animator
 * trigger, then runs a coroutine on the stored instance. The Write coroutine sweeps the hand
 * across a mask, and the RemovePaper coroutine carries the paper away.
 */
using UnityEngine;
using System.Collections;

public class AdamHand: MonoBehaviour 
{
	public GameObject handPen;
	public static AdamHand adamHand;

	private static Transform adamHandTransform;
	private static Animator adamHandAnimator;	
	private static GameObject pen;

	private static float handMoveSpeed = 20f;
	private static float handWriteSpeed = 1.5f;

	void Awake()
	{
		adamHandTransform = transform;
		adamHandAnimator = GetComponent<Animator>();
		adamHand = this;
		pen = handPen;
	}

	public static void Write(Vector3 startPos, Vector3 endPos, Transform maskTran)
	{
		pen.SetActive(true);
		adamHandAnimator.SetTrigger("Write");
		adamHand.StartCoroutine(WriteIE(startPos, endPos, maskTran));
	}

	public static void RemovePaper(Transform paperTransform)
	{
		pen.SetActive(false);
		adamHandAnimator.SetTrigger("Idle");
		adamHand.StartCoroutine(RemovePaperIE(paperTransform));
	}

	static IEnumerator WriteIE(Vector3 startPos, Vector3 endPos, Transform maskTran)
	{
		// The hand starts 10 units along +x and -z from the start point, then glides in at 20
		// units per second.
		adamHandTransform.position = startPos + new Vector3(10f, 0f, -10f);

		// Move to start position
		while (Vector3.Distance(adamHandTransform.position, startPos) > 0.01f)
		{
			adamHandTransform.position = Vector3.MoveTowards(adamHandTransform.position, startPos, 
			                                                 handMoveSpeed * Time.deltaTime);
			yield return null;
		}

		// Wipe across the paper
		var startDistance = Vector3.Distance(adamHandTransform.position, endPos);
		
		while (Vector3.Distance(adamHandTransform.position, endPos) > 0.01f) 
		{
			adamHandTransform.position = Vector3.MoveTowards(adamHandTransform.position, endPos,
			                                                 handWriteSpeed * Time.deltaTime);
			// scaleX is the fraction of the stroke still left. For a 3 unit stroke, the mask's x
			// scale is 0.5 after 1.5 units and near 0 at endPos, so the mask shrinks as the hand
			// passes.
			var scaleX = Vector3.Distance(adamHandTransform.position, endPos) / startDistance;
			maskTran.localScale = new Vector3(scaleX, 1f, 1f);
			yield return null;
		}

		// Off paper now
		while (Vector3.Distance(adamHandTransform.position, endPos + new Vector3(10f, 0f, -10f)) > 0.01f)
		{
			adamHandTransform.position = Vector3.MoveTowards(adamHandTransform.position, endPos + new Vector3(10f, 0f, -10f),
			                                                 handMoveSpeed * Time.deltaTime);
			yield return null;
		}

		// Move away
		adamHandTransform.position = 10f * Vector3.down;
	}

	static IEnumerator RemovePaperIE(Transform paperTransform)
	{
		Vector3 startPos = paperTransform.position + new Vector3(20f, 0f, -25f);
		Vector3 middlePos = paperTransform.position;
		Vector3 endPos = paperTransform.position + new Vector3(20f, 0f, 10f);

		// Move hand to the paper
		for (float i = 0; i < 1; i+=Time.deltaTime)
		{
			adamHandTransform.position = Vector3.Lerp(startPos, middlePos, i);
			yield return null;
		}
		
		// Move paper along with the hand
		for (float i = 0; i < 1; i+=Time.deltaTime)
		{
			adamHandTransform.position = Vector3.Lerp(middlePos, endPos, i);
			paperTransform.position = adamHandTransform.position;
			yield return null;
		}

		// Move away
		paperTransform.Translate(1000*Vector3.down);
		adamHandTransform.Translate(1000*Vector3.down);
	}
}
