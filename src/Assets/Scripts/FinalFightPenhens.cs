/*
 * Hides the bird children for penhens not yet collected out of 20. Once all 20 are collected and
 * the player stands in a box, it triggers a fly-away animation and two one-shot sounds a single
 * time.
 */
using FMODUnity;
using UnityEngine;

public class FinalFightPenhens : MonoBehaviour
{
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	
	Bounds triggerBounds;
	
	bool isWhistled;
	
	
	[EventRef]
    public string soundClip1 = "event:/Inked/General/Cues/Final bird cue";
	[EventRef]
    public string soundClip2 = "event:/Inked/General/Cues/Final bird wing flap";
	

	void Start()
	{
		GetComponent<Animator>().SetTrigger("CherryIdle");
		
		//Hide penhens that haven't been collected yet...
		for (int i = RememberGameState.CollectedPenhens() ; i < 20 ; i++)
		{
			transform.GetChild(i).GetComponent<Renderer>().enabled = false;
			transform.GetChild(20 + i).GetComponentInChildren<Collider>().enabled = false;
		}
		
		triggerBounds = new Bounds(transform.position + triggerPosition , triggerDimensions);
	}
	
	// Update is called once per frame
	void Update()
	{
		if (!isWhistled && RememberGameState.CollectedPenhens() == 20 && triggerBounds.Contains(Samuel.samuelTran.position))
		{
			isWhistled = true;
			GetComponent<Animator>().SetTrigger("FlyToBridge");
			RuntimeManager.PlayOneShot(soundClip1, transform.position);
			RuntimeManager.PlayOneShot(soundClip2, transform.position);
		}
	}
	
	public bool IsWhistled()
	{
		return isWhistled;
	}
}
