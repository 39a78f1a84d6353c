/*
 * Destroys a cannon once, when a non-trigger drawn sphere enters its trigger after
 * SetCanBeDestroyed(true). The sphere is deleted, the lid is detached and blown away by an
 * explosion force, and all child renderers and both meshes are swapped for destroyed versions.
 * Other code can poll IsDone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FinalFightGasbusCannon : MonoBehaviour
{
	public Rigidbody lidRigidbody;
	
	public Material destroyedMaterial;
	public Mesh cannonDestroyedMesh;
	public Mesh lidDestroyedMesh;
	
	private bool isDone;
	private bool canBeDestroyed;
	
	void OnTriggerEnter(Collider other)
	{
		if (canBeDestroyed && !other.isTrigger && other.GetComponent<DrawnObject>() != null &&
			other.GetComponent<DrawnObject>().drawnObjectType == Sketch.SketchType.Sphere)
		{
			other.GetComponent<DrawnObject>().DeleteObject();
			
			// Every matching sphere is deleted, even after isDone, but only the first one starts
			// the destruction.
			if (!isDone)
			{
				isDone = true;
				StartCoroutine(DestroyCannon());
			}
		}
	}
	
	private IEnumerator DestroyCannon()
	{	
		lidRigidbody.transform.parent = null;
		lidRigidbody.isKinematic = false;
		
		// The lid is unparented and made non-kinematic before this short wait, so the explosion
		// force can move it on its own.
		yield return new WaitForSeconds(0.1f);
		
		lidRigidbody.AddExplosionForce(10000.0f, lidRigidbody.transform.position + Vector3.down - Random.Range(1.0f, 2.0f) * transform.forward, 5.0f);
		
		foreach (Renderer myRenderer in GetComponentsInChildren<Renderer>())
		{
			myRenderer.material = destroyedMaterial;
		}
		
		GetComponent<MeshFilter>().mesh = cannonDestroyedMesh;
		lidRigidbody.GetComponent<MeshFilter>().mesh = lidDestroyedMesh;
	}
	
	public bool IsDone()
	{
		return isDone;
	}
	
	public void SetCanBeDestroyed(bool newCanBeDestroyed)
	{
		canBeDestroyed = newCanBeDestroyed;
	}
	
	void OnDestroy()
	{
		// DestroyCannon unparented the lid, so it would otherwise outlive this object.
		if (isDone && lidRigidbody != null && lidRigidbody.gameObject != null)
		{
			Destroy(lidRigidbody.gameObject);
		}
	}
}
