using UnityEngine;
using System.Collections;

public class SplatterDecal : MonoBehaviour 
{
	public float minStartSize = 0.6f;
	public float maxStartSize = 0.9f;

	/// <summary>
	/// Multiplies the prefab's own scale by a random factor in [minStartSize, maxStartSize],
	/// applies the color, then starts the timed fade that destroys this object.
	/// </summary>
	public void SetupDecal(float duration, AnimationCurve colorOverLifetime, AnimationCurve scaleOverLifetime, Color decalColor)
	{
		// Adjust the default scale of the prefab in case some instances need to be bigger/smaller than the others
		transform.localScale *= Random.Range(minStartSize, maxStartSize);

		// Adjust the decal's default color in case some instances need to be different
		GetComponent<Renderer>().material.color = decalColor;

		StartCoroutine(DecalEffects(duration, colorOverLifetime, scaleOverLifetime));
	}

	IEnumerator DecalEffects(float duration, AnimationCurve colorOverLifetime, AnimationCurve scaleOverLifetime)
	{
		// Progress i runs from 0 to 1 over duration seconds, for example 5 seconds at 0.2 per
		// second. A duration of 0 gives infinity, so the loop runs for a single frame.
		float speed = 1/duration;
		// Captured after SetupDecal's random scale, so the curve scales relative to the randomized
		// size.
		Vector3 startScale = transform.localScale;
		MeshRenderer mr = GetComponent<MeshRenderer>();
		mr.enabled = true;
		Material mat = mr.material;
		// The RGB values come from the decalColor set in SetupDecal. Only alpha is driven by the
		// curve.
		Color c = mat.color;
		
		for (float i = 0; i < 1; i += speed * Time.deltaTime)
		{
			// Change the scale and the alpha over the life of this decal
			transform.localScale = startScale * scaleOverLifetime.Evaluate(i);
			c.a = colorOverLifetime.Evaluate(i);
			mat.color = c;
			
			yield return null;
		}
		
		// Destroy okay now
		Destroy(gameObject);
	}
}
