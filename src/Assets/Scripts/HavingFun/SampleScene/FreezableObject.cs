/*
 * Turns an object to ice on the first Freeze call by tinting its renderer with iceColor and giving
 * each listed collider the ice physics material. Later calls return early because isFrozen stays
 * set.
 */
using UnityEngine;

public class FreezableObject : MonoBehaviour, IFreezable {

	public PhysicMaterial icePhysicsMaterial;
	public Color iceColor = new Color(56f / 255f, 129f / 255f, 1f, 1f);
	public Collider[] colliderToChange;
	public MeshRenderer mrToChange;
	
	bool isFrozen;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void Freeze () {
		if (isFrozen) {
			return;
		}
		isFrozen = true;
		mrToChange.material.color = iceColor;
		foreach (Collider c in colliderToChange) {
			c.material = icePhysicsMaterial;
		}
	}
}
