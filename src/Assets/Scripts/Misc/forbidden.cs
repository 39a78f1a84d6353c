/*
 * Swaps this mesh's material for one picked at random from the materials array.
 */
using UnityEngine;

public class forbidden : MonoBehaviour {
	public Material[] materials;

	public void ChangeMaterial() {
		var mRenderer = GetComponent<MeshRenderer>();
		int randInt = Random.Range(0, materials.Length);
		mRenderer.material = materials[randInt];
	}
}
