/*
 * Exposes curves edited in the inspector through a static reference set in Awake. The curves are
 * named for fades, a sine wave and sickness effects. Reads before Awake find null.
 */
using UnityEngine;

public class InkedCurves : MonoBehaviour
{
	public static InkedCurves inkedCurves;
	
	public AnimationCurve fadeInSharpSmooth;
	public AnimationCurve fadeInSmoothSharp;
	public AnimationCurve fadeInSmoothSmooth;
	public AnimationCurve fadeOutSharpSmooth;
	
	public AnimationCurve sinCurve;
	
	public AnimationCurve sicknessChromaticAbberationCurve;
	public AnimationCurve sicknessDepthOfFieldCurve;
	public AnimationCurve sicknessFisheyeCurveX;
	public AnimationCurve sicknessFisheyeCurveY;
	public AnimationCurve sicknessSoundVolumeCurve;
	public AnimationCurve sicknessSoundPitchCurve;
	
	void Awake()
	{
		InkedCurves.inkedCurves = this;
	}
}
