/*
 * Keeps two arm rigs, found by name in the scene, in step. Most static calls set the same animator
 * trigger, bool or float on both rigs, so the paper-world and real-world arms play the same
 * action. Each instance also publishes its pen and right-hand transforms into static fields,
 * chosen by its isRealWorld flag. The paper-world instance hides or shows its own renderers when
 * InkedRealworld.currentWorld changes. The rig references are filled in Start, so the static calls
 * depend on Start having run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CreatorArms : MonoBehaviour 
{
	public bool isRealWorld;
	public Transform penTransform;
	public Transform rightHandTransform;
	
	public static Transform paperworldPenTransform;
	public static Transform paperworldRightHandTransform;
	public static Transform realworldRightHandTransform;

	// Component references
	private static GameObject creatorArms;
	private static GameObject creatorArmsRealWorld;
	
	/// <summary>
	/// Holds the last visibility applied, so renderers are toggled only when the world changes, not
	/// every frame.
	/// </summary>
	private bool isHandVisible;

	void Start()
	{
		creatorArms = GameObject.Find("Creator Arms");
		creatorArmsRealWorld = GameObject.Find("Creator Arms RealWorld");
		isHandVisible = true;

		// A paper-world instance fills the paper-world pen and hand statics, and a real-world
		// instance fills only the real-world hand. If there are several instances of a kind, the
		// last one to start wins.
		if (!isRealWorld)
			paperworldPenTransform = penTransform;
		if (!isRealWorld)
			paperworldRightHandTransform = rightHandTransform;
		if (isRealWorld)
			realworldRightHandTransform = rightHandTransform;
	}

	void Update()
	{	
		if (!isRealWorld)
		{
			if (isHandVisible && InkedRealworld.currentWorld == InkedRealworld.InkedWorlds.Realworld)
			{
				isHandVisible = false;
				var rends = GetComponentsInChildren<Renderer>();

				foreach (var rend in rends)
					rend.enabled = false;
			}

			else if (!isHandVisible && (InkedRealworld.currentWorld == InkedRealworld.InkedWorlds.Paperworld))
			{
				isHandVisible = true;
				var rends = GetComponentsInChildren<Renderer>();

				foreach (var rend in rends)
					rend.enabled = true;
			}
		}
	}

	public static int MovePaper()
	{
		// Integer Random.Range excludes the max, so blendParam is 0, 1 or 2. The same value goes
		// to both rigs so they pick the same variant, and it is returned so the caller can match
		// it.
		int blendParam = Random.Range(0, 3);
		
		creatorArms.GetComponent<Animator>().SetTrigger("MovePaper");
		creatorArms.GetComponent<Animator>().SetFloat("BlendParam", blendParam);
		
		creatorArmsRealWorld.GetComponent<Animator>().SetTrigger("MovePaper");
		creatorArmsRealWorld.GetComponent<Animator>().SetFloat("BlendParam", blendParam);

		return blendParam;
	}

	public static void Sickness()
	{
		int blendParam = Random.Range(0, 3);
		
		creatorArms.GetComponent<Animator>().SetTrigger("Sickness");
		creatorArms.GetComponent<Animator>().SetFloat("BlendParam", blendParam);
		
		creatorArmsRealWorld.GetComponent<Animator>().SetTrigger("Sickness");
		creatorArmsRealWorld.GetComponent<Animator>().SetFloat("BlendParam", blendParam);
	}

	public static void Stab()
	{
		int blendParam = Random.Range(0, 2);
		blendParam = 0; // Only 0 is used
		
		creatorArms.GetComponent<Animator>().SetTrigger("Stab");
		creatorArms.GetComponent<Animator>().SetFloat("BlendParam", blendParam);
		
		creatorArmsRealWorld.GetComponent<Animator>().SetTrigger("Stab");
		creatorArmsRealWorld.GetComponent<Animator>().SetFloat("BlendParam", blendParam);
	}

	public static void Drawn()
	{
		// Integer Range(0, 1) can only return 0.
		int blendParam = Random.Range(0, 1);
		
		creatorArms.GetComponent<Animator>().SetTrigger("Drawn");
		creatorArms.GetComponent<Animator>().SetFloat("BlendParam", blendParam);
		
		creatorArmsRealWorld.GetComponent<Animator>().SetTrigger("Drawn");
		creatorArmsRealWorld.GetComponent<Animator>().SetFloat("BlendParam", blendParam);

		// The coroutine runs on the paper-world rig's own CreatorArms component. After one second
		// it clears Drawn on the paper-world animator only, so an unconsumed trigger can't fire
		// later.
		creatorArms.GetComponent<CreatorArms>().StartCoroutine(creatorArms.GetComponent<CreatorArms>().CancelDrawn());
	}

	IEnumerator CancelDrawn()
	{
		yield return new WaitForSeconds(1.0f);
		creatorArms.GetComponent<Animator>().ResetTrigger("Drawn");
	}

	public static void SmashTable()
	{
		// Reset this trigger in case it was never used by the animation state machine
		creatorArms.GetComponent<Animator>().ResetTrigger("CancelSmashTable");
		creatorArmsRealWorld.GetComponent<Animator>().ResetTrigger("CancelSmashTable");
		
		creatorArms.GetComponent<Animator>().SetTrigger("SmashTable");
		creatorArmsRealWorld.GetComponent<Animator>().SetTrigger("SmashTable");
	}

	/// <summary>
	/// SmashTable clears this trigger before each smash, so a cancel sent earlier can't end the
	/// next smash.
	/// </summary>
	public static void CancelSmashTable()
	{
		creatorArms.GetComponent<Animator>().SetTrigger("CancelSmashTable");
		creatorArmsRealWorld.GetComponent<Animator>().SetTrigger("CancelSmashTable");
	}
	
	public static void MapConjure()
	{
		creatorArms.GetComponent<Animator>().SetTrigger("MapConjure");
		creatorArmsRealWorld.GetComponent<Animator>().SetTrigger("MapConjure");
	}

	public static void FinalFightPen(bool isOn)
	{
		creatorArms.GetComponent<Animator>().SetBool("FinalFightPen", isOn);
		creatorArmsRealWorld.GetComponent<Animator>().SetBool("FinalFightPen", isOn);
	}

	public static void FinalFightPenStab()
	{
		creatorArms.GetComponent<Animator>().SetTrigger("FinalFightPenStab");
		creatorArmsRealWorld.GetComponent<Animator>().SetTrigger("FinalFightPenStab");
	}
	
	public static void FinalFightPenBurn()
	{
		creatorArms.GetComponent<Animator>().SetTrigger("FinalFightPenBurn");
		creatorArmsRealWorld.GetComponent<Animator>().SetTrigger("FinalFightPenBurn");
	}

	public static void FinalFightScalpel(bool isOn)
	{
		creatorArms.GetComponent<Animator>().SetBool("FinalFightScalpel", isOn);
		creatorArmsRealWorld.GetComponent<Animator>().SetBool("FinalFightScalpel", isOn);
	}

	public static void FinalFightScalpelStab(bool isOn)
	{
		creatorArms.GetComponent<Animator>().SetBool("FinalFightScalpelStab", isOn);
		creatorArmsRealWorld.GetComponent<Animator>().SetBool("FinalFightScalpelStab", isOn);
	}

	public static void FinalFightScalpelBurn()
	{
		creatorArms.GetComponent<Animator>().SetTrigger("FinalFightScalpelBurn");
		creatorArmsRealWorld.GetComponent<Animator>().SetTrigger("FinalFightScalpelBurn");
	}

	public static void FinalFightTaunt()
	{
		// tauntNum ranges from 1 to 3, giving the trigger names Taunt1, Taunt2 or Taunt3.
		int tauntNum = 1 + Random.Range(0, 3);
		string tauntString = "Taunt" + tauntNum.ToString();

		// Reset this trigger in case it was never used by the animation state machine
		creatorArms.GetComponent<Animator>().ResetTrigger("CancelTaunt");
		creatorArmsRealWorld.GetComponent<Animator>().ResetTrigger("CancelTaunt");

		creatorArms.GetComponent<Animator>().SetTrigger(tauntString);
		creatorArmsRealWorld.GetComponent<Animator>().SetTrigger(tauntString);
	}

	public static void FinalFightCancelTaunt()
	{
		creatorArms.GetComponent<Animator>().SetTrigger("CancelTaunt");
		creatorArmsRealWorld.GetComponent<Animator>().SetTrigger("CancelTaunt");
	}

	/// <summary>
	/// Sends the same x and y to both rigs, so their final-fight poses stay matched.
	/// </summary>
	public static void SetFinalFightParam(float x, float y)
	{
		creatorArms.GetComponent<Animator>().SetFloat("FinalFightParamX", x);
		creatorArms.GetComponent<Animator>().SetFloat("FinalFightParamY", y);
		
		creatorArmsRealWorld.GetComponent<Animator>().SetFloat("FinalFightParamX", x);
		creatorArmsRealWorld.GetComponent<Animator>().SetFloat("FinalFightParamY", y);
	}

	public static void HandDeath(bool isDead)
	{
		creatorArms.GetComponent<Animator>().SetBool("HandDeath", isDead);
		creatorArmsRealWorld.GetComponent<Animator>().SetBool("HandDeath", isDead);
	}

	public static void TempleHandBurn(bool isOn)
	{
		creatorArms.GetComponent<Animator>().SetBool("TempleHandBurn", isOn);
		creatorArmsRealWorld.GetComponent<Animator>().SetBool("TempleHandBurn", isOn);
	}
	
	public static void LeftArmWrite()
	{
		creatorArms.GetComponent<Animator>().SetTrigger("LeftArmWrite");
		creatorArmsRealWorld.GetComponent<Animator>().SetTrigger("LeftArmWrite");
	}
		
	public static void PaperTiltCW()
	{
		creatorArms.GetComponent<Animator>().SetTrigger("PaperTiltCW");
		creatorArmsRealWorld.GetComponent<Animator>().SetTrigger("PaperTiltCW");
	}

	public static void PaperTiltCCW()
	{
		creatorArms.GetComponent<Animator>().SetTrigger("PaperTiltCCW");
		creatorArmsRealWorld.GetComponent<Animator>().SetTrigger("PaperTiltCCW");
	}

	/// <summary>
	/// Sets every child renderer of one rig. Update only toggles paper-world renderers when the
	/// world differs from its own isHandVisible flag, and this method does not change that flag.
	/// </summary>
	public static void ToggleVisibility(bool newIsVisible, bool isRealWorldArms)
	{
		if (isRealWorldArms)
		{
			var renderers = creatorArmsRealWorld.GetComponentsInChildren<Renderer>();

			foreach (var rend in renderers)
				rend.enabled = newIsVisible;
		}
		
		else
		{
			var renderers = creatorArms.GetComponentsInChildren<Renderer>();
			
			foreach (var rend in renderers)
				rend.enabled = newIsVisible;
		}
	}

	/// <summary>
	/// Only the real-world rig is reparented. Assigning parent keeps its world position.
	/// </summary>
	public static void SetRealworldArmsParent(Transform newParent)
	{
		creatorArmsRealWorld.transform.parent = newParent;
	}
}
