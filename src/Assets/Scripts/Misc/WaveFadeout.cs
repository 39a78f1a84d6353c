/*
 * Over fadeDuration seconds, fades a wave's alpha linearly from its start value to zero while it
 * grows from zero to its prefab scale, then destroys it.
 */
using UnityEngine;
using System.Collections;

public class WaveFadeout : MonoBehaviour {
	private float fadeDuration = 2.0f;
	void Start(){
		StartCoroutine(FadeOut());

	}

	IEnumerator FadeOut(){
		float i = 0;
		float startAlpha = GetComponent<MeshRenderer>().material.color.a;
		Color curCol = GetComponent<MeshRenderer>().material.color;
		Vector3 startScale = transform.localScale;
		
		while(i<1)
		{
			// Halfway through, i = 0.5, so alpha and scale are both half.
			i+=1.0f/fadeDuration*Time.deltaTime;
			
			float curAlpha = startAlpha * (1-i);
			curCol = new Color(curCol.r,curCol.g,curCol.b, curAlpha); 
			GetComponent<MeshRenderer>().material.color = curCol;

			transform.localScale = startScale*i;
			yield return new WaitForFixedUpdate();
		}
		Destroy(gameObject);
	}
}
