/*
 * Turns particle collisions into decals: for each collision with the hit object, it spawns the
 * splatter prefab at the contact point, parents it to the struck collider and passes on the
 * lifetime, curves and color.
 */
using UnityEngine;
using System.Collections.Generic;

public class SplatterParticle : MonoBehaviour 
{
	public GameObject splatterPrefab;
	
	public AnimationCurve decalColorOverLifetime;
	public AnimationCurve decalScaleOverLifetime;
	public Color decalColor;
	
	public float decalLifetime = 5.0f;
	
	private List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();

	void OnParticleCollision(GameObject other)
	{
		int numCollisionEvents = GetComponent<ParticleSystem>().GetCollisionEvents(other, collisionEvents);

		for (int i = 0; i < numCollisionEvents; i++)
		{
			Vector3 pos = collisionEvents[i].intersection;
			Vector3 normal = collisionEvents[i].normal;
			// Negating the normal points the decal's forward axis into the surface rather than
			// away from it.
			Quaternion newRot = Quaternion.LookRotation(-normal);
			
			GameObject decal = (GameObject)Instantiate(splatterPrefab, pos, newRot);
			decal.transform.SetParent(collisionEvents[i].colliderComponent.gameObject.transform);
			decal.GetComponent<SplatterDecal>().SetupDecal(decalLifetime, decalColorOverLifetime, decalScaleOverLifetime, decalColor);
		}
	}
}
