/*
 * After a one-second pause, fades the circle's material from opaque white to transparent over
 * about two seconds, because t grows by half the frame time, then sets full transparency exactly.
 */
using UnityEngine;
using System.Collections;

public class FinalFightWhiteCircle : MonoBehaviour
{
	public Transform whiteCircle;
	
	private void Start()
	{
		StartCoroutine(FadeOut());
	}
	
	private IEnumerator FadeOut()
	{
		yield return new WaitForSeconds(1.0f);
		Renderer whiteCircleR = whiteCircle.GetComponent<Renderer>();
		Color startColor = Color.white;
		Color endColor = Color.white;
		endColor.a = 0.0f;
		for (float t = 0.0f; t < 1.0f; t += 0.5f * Time.deltaTime)
		{
			whiteCircleR.material.color = Color.Lerp(startColor, endColor, t);
			yield return null;
		}
		whiteCircleR.material.color = endColor;
	}
}
