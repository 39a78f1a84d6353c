/*
 * Builds a second visible copy of this object's mesh at start, offset by (10, 6.6, -10) on the
 * RealWorld layer, and turns the original into a shadow-only caster on the RealWorldShadow layer.
 * Each frame it tilts the original and shifts the copy according to the camera's position along
 * two diagonal axes. The copy's rotation is kept equal to the original's.
 */
using UnityEngine;

public class RealWorldObject : MonoBehaviour
{
	/// <summary>
	/// Camera offset at which the tilt and shift reach their full maxRot and maxPos amounts.
	/// </summary>
	private float maxDistance = 20.0f;
	private Transform cameraTran;
	private Transform cloneTran;

	private Vector3 startRot;
	private Vector3 startPos;

	public Vector3 maxRotX;
	public Vector3 maxRotZ;

	public Vector3 maxPosX;
	public Vector3 maxPosZ;

	// Use this for initialization
	private void Start()
	{
		GameObject clone = new GameObject();

		clone.transform.position = transform.position + new Vector3(10.0f, 6.6f, -10.0f);
		clone.transform.rotation = transform.rotation;
		clone.transform.localScale = transform.localScale;

		clone.layer = LayerMask.NameToLayer("RealWorld");

		MeshFilter meshFilterOriginal = GetComponent<MeshFilter>();
		MeshFilter cloneMeshFilter = clone.AddComponent<MeshFilter>();
		cloneMeshFilter.mesh = meshFilterOriginal.mesh;

		MeshRenderer meshRendererOriginal = GetComponent<MeshRenderer>();
		MeshRenderer cloneMeshRenderer = clone.AddComponent<MeshRenderer>();
		cloneMeshRenderer.materials = meshRendererOriginal.materials;

		meshRendererOriginal.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
		gameObject.layer = LayerMask.NameToLayer("RealWorldShadow");

		cloneTran = clone.transform;
		// Needs CameraFollow.cameraFollow to be set before this Start runs.
		cameraTran = CameraFollow.cameraFollow.gameObject.transform;

		startRot = transform.localRotation.eulerAngles;
		startPos = cloneTran.localPosition;
	}

	private void Update()
	{
		var rot = startRot;
		var pos = startPos;

		// Diagonal offsets from the camera: distanceX is the x difference plus the z difference,
		// and distanceZ is the x difference minus the z difference. For example, dx 5 and dz 3
		// give 8 and 2.
		var distanceX = transform.position.x - cameraTran.position.x + (transform.position.z - cameraTran.position.z);
		var distanceZ = transform.position.x - cameraTran.position.x - (transform.position.z - cameraTran.position.z);
		
		if (distanceX > 0)
		{
			// Inside the range the response is linear: with maxDistance 20, a distanceX of 10
			// subtracts half of maxRotX and maxPosX.
			if (distanceX < maxDistance)
			{
				rot -= distanceX / maxDistance * maxRotX;
				pos -= distanceX / maxDistance * maxPosX;
			}
			else
			{
				rot -= maxRotX;
				pos -= maxPosX;
			}
		}
		else if (distanceX <= 0)
		{
			if (distanceX > -maxDistance)
			{
				rot -= distanceX / maxDistance * maxRotX;
				pos -= distanceX / maxDistance * maxPosX;
			}
			else
			{
				// Beyond -maxDistance the full amount is added, which equals the ramp's value at
				// -20, so the response stays continuous and clamped.
				rot += maxRotX;
				pos += maxPosX;
			}
		}
		if (distanceZ > 0)
		{
			if (distanceZ < maxDistance)
			{
				rot -= distanceZ / maxDistance * maxRotZ;
				pos -= distanceZ / maxDistance * maxPosZ;
			}
			else
			{
				rot -= maxRotZ;
				pos -= maxPosZ;
			}
		}
		else if (distanceZ <= 0)
		{
			if (distanceZ > -maxDistance)
			{
				rot -= distanceZ / maxDistance * maxRotZ;
				pos -= distanceZ / maxDistance * maxPosZ;
			}
			else
			{
				rot += maxRotZ;
				pos += maxPosZ;
			}
		}
		transform.localRotation = Quaternion.Euler(rot);
		cloneTran.rotation = transform.rotation;
		cloneTran.localPosition = pos;
	}
}
