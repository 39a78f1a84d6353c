/*
 * Swaps sets of scene objects as the player walks through a chain of box-shaped areas, then plays
 * a scripted ending. The ending walks the player to a spot, grows a white circle, teleports the
 * player to a checkpoint and fades the circle out. Start builds world-space bounds from offsets
 * relative to this object. Update tests the player position against each box every frame and uses
 * areaIndex so each area's change runs only on entry. Area 0 switches instantly, while areas 1–4
 * dissolve their objects over one second. OnCheckpointLoad restores the area 0 state when the
 * checkpoint records the sequence as not done.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;

public class FinalFightMemoryLane : RememberIsDone
{
	[Header("Change 0")]
	public Vector3 triggerPosition0;
	public Vector3 triggerDimensions0 = new Vector3(10 , 2 , 10);
	public GameObject[] enableGO0;
	public GameObject[] disableGO0;
	
	[Header("Change 1")]
	public Vector3 triggerPosition1;
	public Vector3 triggerDimensions1 = new Vector3(10 , 2 , 10);
	public GameObject[] enableGO1;
	public GameObject[] disableGO1;
	
	[Header("Change 2")]
	public Vector3 triggerPosition2;
	public Vector3 triggerDimensions2 = new Vector3(10 , 2 , 10);
	public GameObject[] enableGO2;
	public GameObject[] disableGO2;
	
	[Header("Change 3")]
	public Vector3 triggerPosition3;
	public Vector3 triggerDimensions3 = new Vector3(10 , 2 , 10);
	public GameObject[] enableGO3;
	public GameObject[] disableGO3;
	
	[Header("Change 4")]
	public Vector3 triggerPosition4;
	public Vector3 triggerDimensions4 = new Vector3(10 , 2 , 10);
	public GameObject[] enableGO4;
	public GameObject[] disableGO4;
	
	[Header("End")]
	public Vector3 triggerPositionEnd;
	public Vector3 triggerDimensionsEnd = new Vector3(10 , 2 , 10);
	public Transform whiteCircle;
	public CheckPoint teleportCheckpoint;
	public SecretReveal secretReveal;
	
	Bounds triggerBounds0;
	Bounds triggerBounds1;
	Bounds triggerBounds2;
	Bounds triggerBounds3;
	Bounds triggerBounds4;
	Bounds triggerBoundsEnd;
	
	/// <summary>
	/// -1 means no area has been entered yet. After the end area it is set back to 0, which stops
	/// both the area 0 change and the end trigger from firing until another area is entered.
	/// </summary>
	int areaIndex = -1;
	
	private bool isDone;

	
	void Start()
	{
		// Bounds takes a centre and a full size, so the default (10, 2, 10) reaches 5 units each
		// way horizontally and 1 unit up and down from the offset point.
		triggerBounds0 = new Bounds(transform.position + triggerPosition0 , triggerDimensions0);
		triggerBounds1 = new Bounds(transform.position + triggerPosition1 , triggerDimensions1);
		triggerBounds2 = new Bounds(transform.position + triggerPosition2 , triggerDimensions2);
		triggerBounds3 = new Bounds(transform.position + triggerPosition3 , triggerDimensions3);
		triggerBounds4 = new Bounds(transform.position + triggerPosition4 , triggerDimensions4);
		triggerBoundsEnd = new Bounds(transform.position + triggerPositionEnd , triggerDimensionsEnd);
	}

	
	void Update()
	{
		// Area 0 is skipped while areaIndex is 4, so walking back into area 0 from area 4 does not
		// undo area 4's change. Its objects switch with DissolveImmediate, with no coroutine.
		if (areaIndex != 0 && triggerBounds0.Contains(Samuel.samuelTran.position) && areaIndex != 4)
		{
			areaIndex = 0;
			
			foreach (GameObject go in enableGO0)
			{
				InkedUtils.DissolveImmediate(go, 0.0f);
				foreach (Collider coll in go.GetComponentsInChildren<Collider>())
				{
					coll.enabled = true;
				}
			}
			foreach (GameObject go in disableGO0)
			{
				InkedUtils.DissolveImmediate(go, 1.0f);
				foreach (Collider coll in go.GetComponentsInChildren<Collider>())
				{
					coll.enabled = false;
				}
			}
		}
		
		if (areaIndex != 1 && triggerBounds1.Contains(Samuel.samuelTran.position))
		{
			areaIndex = 1;
			
			foreach (GameObject go in enableGO1)
			{
				// Objects are activated before dissolving. A target of 0 is used for objects being
				// shown and 1 for objects being hidden, matching the area 0 branch.
				go.SetActive(true);
				StartCoroutine(InkedUtils.Dissolve(go , 0.0f , 1.0f));
				foreach (Collider coll in go.GetComponentsInChildren<Collider>())
				{
					coll.enabled = true;
				}
			}
			// Hidden objects stay active; only their colliders are turned off.
			foreach (GameObject go in disableGO1)
			{
				StartCoroutine(InkedUtils.Dissolve(go , 1.0f , 1.0f));
				foreach (Collider coll in go.GetComponentsInChildren<Collider>())
				{
					coll.enabled = false;
				}
			}
		}
		
		if (areaIndex != 2 && triggerBounds2.Contains(Samuel.samuelTran.position))
		{
			areaIndex = 2;
			
			foreach (GameObject go in enableGO2)
			{
				go.SetActive(true);
				StartCoroutine(InkedUtils.Dissolve(go , 0.0f , 1.0f));
				foreach (Collider coll in go.GetComponentsInChildren<Collider>())
				{
					coll.enabled = true;
				}
			}
			foreach (GameObject go in disableGO2)
			{
				StartCoroutine(InkedUtils.Dissolve(go , 1.0f , 1.0f));
				foreach (Collider coll in go.GetComponentsInChildren<Collider>())
				{
					coll.enabled = false;
				}
			}
		}
		
		if (areaIndex != 3 && triggerBounds3.Contains(Samuel.samuelTran.position))
		{
			areaIndex = 3;
			
			foreach (GameObject go in enableGO3)
			{
				go.SetActive(true);
				StartCoroutine(InkedUtils.Dissolve(go , 0.0f , 1.0f));
				foreach (Collider coll in go.GetComponentsInChildren<Collider>())
				{
					coll.enabled = true;
				}
			}
			foreach (GameObject go in disableGO3)
			{
				StartCoroutine(InkedUtils.Dissolve(go , 1.0f , 1.0f));
				foreach (Collider coll in go.GetComponentsInChildren<Collider>())
				{
					coll.enabled = false;
				}
			}
		}
		
		if (areaIndex != 4 && triggerBounds4.Contains(Samuel.samuelTran.position))
		{
			areaIndex = 4;
			
			foreach (GameObject go in enableGO4)
			{
				go.SetActive(true);
				StartCoroutine(InkedUtils.Dissolve(go , 0.0f , 1.0f));
				foreach (Collider coll in go.GetComponentsInChildren<Collider>())
				{
					coll.enabled = true;
				}
			}
			foreach (GameObject go in disableGO4)
			{
				StartCoroutine(InkedUtils.Dissolve(go , 1.0f , 1.0f));
				foreach (Collider coll in go.GetComponentsInChildren<Collider>())
				{
					coll.enabled = false;
				}
			}
		}
		
		// The ending starts only when the player reaches the end box directly from area 4. Setting
		// areaIndex to 0 stops it from starting the coroutine again on later frames.
		if (areaIndex != 0 && triggerBoundsEnd.Contains(Samuel.samuelTran.position))
		{
			if (areaIndex == 4)
			{
				areaIndex = 0;
				StartCoroutine(WhiteFade());
			}
		}
	}
	
	IEnumerator WhiteFade()
	{
		// Checkpoint restarts, player control and forced walking are set for the whole sequence
		// and are undone only at its end.
		InkedUI.SetCanRestartCheckpoint(false);

		Samuel.samuelController.CanControl(false);
		Samuel.samuelController.ForceWalk(true);
		
		InkedUI.ToggleCutsceneFade(true);
		// The reveal radius is zeroed while the screen is faded and the player is walked, then
		// restored.
		float oldDistance = secretReveal.radius;
		secretReveal.radius = 0.0f;
		
		yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(transform.position + triggerPositionEnd , 1.0f , false));

		yield return new WaitForSeconds(1.0f);

		InkedUI.ToggleCutsceneFade(false);
		secretReveal.radius = oldDistance;
		
		yield return new WaitForSeconds(30.0f);
		
		Vector3 startScale = Vector3.zero;
		Vector3 endScale = 20.0f * Vector3.one;
		
		// The step is 3 × deltaTime, so the circle grows from 0 to a scale of 20 in about a third
		// of a second. The loop exits before i reaches 1, so the last scale set is just under 20.
		for (float i = 0.0f; i < 1.0f; i += 3.0f * Time.deltaTime)
		{
			whiteCircle.transform.localScale = Vector3.Lerp(startScale , endScale , i);
			yield return null;
		}
		
		yield return new WaitForSeconds(3.0f);
		
		// The circle is shifted by the same offset the player is about to be teleported by, so it
		// keeps its place relative to the player. The offset must be computed before the player
		// moves.
		whiteCircle.position += teleportCheckpoint.transform.position + teleportCheckpoint.respawnPosition - Samuel.samuelTran.position;
		Samuel.samuelTran.position = teleportCheckpoint.transform.position + teleportCheckpoint.respawnPosition;
		
		Renderer whiteCircleR = whiteCircle.GetComponent<Renderer>();
		Color startColor = Color.white;
		Color endColor = Color.white;
		endColor.a = 0.0f;
				
		// At 0.5 × deltaTime, the circle fades from opaque white to transparent in about two
		// seconds.
		for (float i = 0.0f; i < 1.0f; i += 0.5f * Time.deltaTime)
		{
			whiteCircleR.material.color = Color.Lerp(startColor , endColor , i);
			yield return null;
		}
		
		InkedUI.SetCanRestartCheckpoint(true);
		
		Samuel.samuelController.CanControl(true);
		Samuel.samuelController.ForceWalk(false);
		// isDone turns true only after the whole sequence has finished.
		isDone = true;
	}
	
	public override bool IsDone()
	{
		return isDone;
	}


	/// <summary>
	/// Only the not-done case is handled. Coroutines stop, area tracking returns to -1, and area
	/// 0's state is applied instantly, including the SetActive calls that Update's area 0 branch
	/// does not make. Objects from areas 1–4 are left as they are.
	/// </summary>
	public override void OnCheckpointLoad(bool newIsDone)
	{
		if (!newIsDone)
		{
			StopAllCoroutines();
			isDone = false;
			areaIndex = -1;
			
			foreach (GameObject go in enableGO0)
			{
				go.SetActive(true);
				InkedUtils.DissolveImmediate(go, 0.0f);
				foreach (Collider coll in go.GetComponentsInChildren<Collider>())
				{
					coll.enabled = true;
				}
			}
			foreach (GameObject go in disableGO0)
			{
				InkedUtils.DissolveImmediate(go, 1.0f);
				foreach (Collider coll in go.GetComponentsInChildren<Collider>())
				{
					coll.enabled = false;
				}
				go.SetActive(false);
			}
		}
	}
}
