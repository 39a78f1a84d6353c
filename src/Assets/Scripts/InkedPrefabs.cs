/*
 * Holds prefabs, physics materials and FMOD event paths set in the inspector, and exposes them
 * through a static reference assigned in Awake so other scripts can reach shared assets. Reads
 * before Awake see null, and a later instance replaces the earlier one.
 */
using UnityEngine;

public class InkedPrefabs : MonoBehaviour
{
	public static InkedPrefabs inkedPrefabs;

	public GameObject creationProjectilePrefab;

	public GameObject splatterParticlePrefab;

    public GameObject inkChargePickupParticlePrefab;
    public GameObject inkChargePickupLoopParticlePrefab;

    public GameObject footstepSplatterPrefab;

    public GameObject interactIconPrefab;

	public GameObject secretRevealParticlePrefab;

    public GameObject busPrefab;

    public GameObject desertFirePrefab;

    public GameObject iceCubePrefab;

    public GameObject translateIconPrefab;
    public GameObject backIconPrefab;

    public GameObject swampBoatWavePrefab;
    public GameObject blackInkChargePrefab;

	public PhysicMaterial samuelPhysicsMaterial;
	public PhysicMaterial zerofrictionPhysicsMaterial;
	public PhysicMaterial maxfrictionPhysicsMaterial;

	/// <summary>
	/// EventRef marks the string as an FMOD event path in the inspector.
	/// </summary>
	[FMODUnity.EventRef]
	public string objectHitClip = "event:/Inked/General/Object related/Object hit";

	[FMODUnity.EventRef]
	public string waterHitClip = "event:/Inked/Act 1/Water/Object dropped in water";
	
	void Awake()
	{
		InkedPrefabs.inkedPrefabs = this;
	}
}
