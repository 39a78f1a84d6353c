/*
 * Each frame, advances two clocks by scaled deltaTime times their own scales, samples the matching
 * AnimationCurve at each clock, and writes the results to the Animator's upDown and leftRight
 * float parameters.
 */
using UnityEngine;

public class CherryTest : MonoBehaviour {
	public AnimationCurve upDown;
	public AnimationCurve leftRight;
	private Animator myAnimator;
	private float upDownTime;
	private float leftRightTime;
	
	public float upDownScale = 1;
	public float leftRightScale = 1;
	// Use this for initialization
	void Start () {
		myAnimator = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
		// The clocks grow without bound, so what happens past the last key depends on each curve's
		// wrap mode.
		upDownTime += upDownScale * Time.deltaTime;
		leftRightTime += leftRightScale * Time.deltaTime;
		myAnimator.SetFloat ("upDown", upDown.Evaluate(upDownTime));
		myAnimator.SetFloat ("leftRight", leftRight.Evaluate(leftRightTime));
	}
}
