/*
 * Spawns wave objects around anything inside a box over the water. Every checkInterval seconds, it
 * queries the colliders in the box. For each one not tagged Floor and not this object, it starts a
 * coroutine that places waves along the rectangle of that collider's bounds, at the water's
 * height, in two passes 0.3 seconds apart. An object that stays in the box is found again on every
 * check, so it gets a new ring each interval.
 */
using UnityEngine;
using System.Collections;

public class WaterEdges : MonoBehaviour 
{
	/// <summary>
	/// The center is an offset from this object's position in world axes. triggerDimensions is the
	/// full box size and is halved for OverlapBox.
	/// </summary>
	public Vector3 triggerCenter;
	public Vector3 triggerDimensions;
	public GameObject wave;

	private float checkInterval = 3f;

	void Start()
	{
		StartCoroutine(CheckCollision());
	}

	IEnumerator CheckCollision(){
		while(true)
		{
			// No rotation is passed, so the box stays aligned to the world axes whatever this
			// object's rotation.
			Collider[] cols = Physics.OverlapBox(transform.position+triggerCenter,triggerDimensions*0.5f);
			foreach(Collider col in cols)
			{
				if(!col.gameObject.tag.Equals("Floor") && !col.gameObject.Equals(gameObject))
				{
					StartCoroutine(CreateWaves(col));
				}
			}
			yield return new WaitForSeconds(checkInterval);
		}
	}

	IEnumerator CreateWaves(Collider other)
	{
		Vector3 dimensions = other.bounds.extents;
		
		const float DISTANCE_BTW_WAVES_PER_X = 2f;
		const float DISTANCE_BTW_WAVES_PER_Z = 2f;
		// Extents are half the bounds size, so the count is twice the extent plus one, truncated.
		// For example, extents.x of 1.5 gives n = 4 and a spacing of 1.5 / 4 = 0.375.
		int n = (int)(DISTANCE_BTW_WAVES_PER_X*dimensions.x+1);
		int m = (int)(DISTANCE_BTW_WAVES_PER_Z*dimensions.z+1);

		Vector3 pos;
		// Walks the front and back edges at z ± extents.z outward both ways from the object's
		// transform position, not its bounds center. In the example the offsets are 0, 0.375, 0.75
		// and 1.125. The minus side skips i = 0 so the center spot isn't doubled, which gives 4n -
		// 2 waves.
		for(int i=0; i<n; i++){
			pos = new Vector3(other.gameObject.transform.position.x + i*dimensions.x/n,
				               transform.position.y,
				               other.gameObject.transform.position.z + dimensions.z);
			Instantiate(wave, pos, Quaternion.identity);
			pos = new Vector3(other.gameObject.transform.position.x + i*dimensions.x/n,
			                  transform.position.y,
			                  other.gameObject.transform.position.z - dimensions.z);
			Instantiate(wave, pos, Quaternion.identity);

			if(i!=0){
				pos = new Vector3(other.gameObject.transform.position.x - i*dimensions.x/n,
				                  transform.position.y,
				                  other.gameObject.transform.position.z + dimensions.z);
				Instantiate(wave, pos, Quaternion.identity);
				pos = new Vector3(other.gameObject.transform.position.x - i*dimensions.x/n,
				                  transform.position.y,
				                  other.gameObject.transform.position.z - dimensions.z);
				Instantiate(wave, pos, Quaternion.identity);
			}
		}

		// The side edges at x ± extents.x use i <= m, so they reach the corners and yield 4m + 2
		// waves. With n = m = 4, one pass places 32 waves.
		for(int i=0; i<=m; i++){
			pos = new Vector3(other.gameObject.transform.position.x + dimensions.x,
			                  transform.position.y,
			                  other.gameObject.transform.position.z + i*dimensions.z/m);
			Instantiate(wave, pos, Quaternion.identity);
			pos = new Vector3(other.gameObject.transform.position.x - dimensions.x,
			                  transform.position.y,
			                  other.gameObject.transform.position.z + i*dimensions.z/m);
			Instantiate(wave, pos, Quaternion.identity);

			if(i!=0){
				pos = new Vector3(other.gameObject.transform.position.x + dimensions.x,
				                  transform.position.y,
				                  other.gameObject.transform.position.z - i*dimensions.z/m);
				Instantiate(wave, pos, Quaternion.identity);
				pos = new Vector3(other.gameObject.transform.position.x - dimensions.x,
				                  transform.position.y,
				                  other.gameObject.transform.position.z - i*dimensions.z/m);
				Instantiate(wave, pos, Quaternion.identity);
			}
		}	

		// The second pass repeats the placement using the object's position at that moment but the
		// extents read at the start, so a moving object leaves a trailing ring.
		yield return new WaitForSeconds(0.3f);

		for(int i=0; i<n; i++){
			pos = new Vector3(other.gameObject.transform.position.x + i*dimensions.x/n,
			                  transform.position.y,
			                  other.gameObject.transform.position.z + dimensions.z);
			Instantiate(wave, pos, Quaternion.identity);
			pos = new Vector3(other.gameObject.transform.position.x + i*dimensions.x/n,
			                  transform.position.y,
			                  other.gameObject.transform.position.z - dimensions.z);
			Instantiate(wave, pos, Quaternion.identity);
			
			if(i!=0){
				pos = new Vector3(other.gameObject.transform.position.x - i*dimensions.x/n,
				                  transform.position.y,
				                  other.gameObject.transform.position.z + dimensions.z);
				Instantiate(wave, pos, Quaternion.identity);
				pos = new Vector3(other.gameObject.transform.position.x - i*dimensions.x/n,
				                  transform.position.y,
				                  other.gameObject.transform.position.z - dimensions.z);
				Instantiate(wave, pos, Quaternion.identity);
			}
		}
		
		for(int i=0; i<=m; i++){
			pos = new Vector3(other.gameObject.transform.position.x + dimensions.x,
			                  transform.position.y,
			                  other.gameObject.transform.position.z + i*dimensions.z/m);
			Instantiate(wave, pos, Quaternion.identity);
			pos = new Vector3(other.gameObject.transform.position.x - dimensions.x,
			                  transform.position.y,
			                  other.gameObject.transform.position.z + i*dimensions.z/m);
			Instantiate(wave, pos, Quaternion.identity);
			
			if(i!=0){
				pos = new Vector3(other.gameObject.transform.position.x + dimensions.x,
				                  transform.position.y,
				                  other.gameObject.transform.position.z - i*dimensions.z/m);
				Instantiate(wave, pos, Quaternion.identity);
				pos = new Vector3(other.gameObject.transform.position.x - dimensions.x,
				                  transform.position.y,
				                  other.gameObject.transform.position.z - i*dimensions.z/m);
				Instantiate(wave, pos, Quaternion.identity);
			}
		}	
	}
}
