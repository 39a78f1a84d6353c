/*
 * A cloud made by CloudGenerator that grows in over a second, drifts by its direction each frame
 * and is destroyed once it is more than 50 units from its generator. A Freeze call from the ray
 * asks the generator to freeze every cloud. The generator then calls FreezeCloud on each, which
 * stops it and makes its collider solid. Three seconds after the last Freeze on the cloud that
 * started it, the generator thaws them all. A once-a-second overlap check turns the cloud warm
 * when it touches anything tagged Fire, and blowers change its direction after a delay.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))]
public class FrostlandCloud : MonoBehaviour, IFreezable, IBlowable {

	public Texture normalTex;
	public Texture iceTex;
	public Texture warmTex;
	public Texture stormTex;
	public Color normalColor;
	public Color iceColor;
	public Color warmColor;
	public Color stormColor;

	public Vector3 fireCheckPosition;
	public Vector3 fireCheckDimensions;

	private Vector3 direction;
	/// <summary>
	/// Must be set through SetGenerator before Update runs, because Update reads the generator's
	/// position.
	/// </summary>
	private CloudGenerator generator;
	private Rigidbody myRigidbody;

	bool isFrozen;
	/// <summary>
	/// Set only on the cloud whose Freeze started the freeze; that cloud alone times the thaw.
	/// </summary>
	bool isFreezeRayFrozen;
	float lastTimeFrozen;
	bool isHeated;

	public float onBlowDelay = 1f;

	// Use this for initialization
	void  Start () {
		myRigidbody = GetComponent<Rigidbody>();
		// Starts as a trigger so objects pass through it; FreezeCloud makes it solid.
		GetComponent<Collider>().isTrigger = true;
		StartCoroutine(CreateCloud());
		StartCoroutine(CheckForFire());
	}

	// Update is called once per frame
	void Update () {
		// The cloud is removed from the generator's set before it is destroyed, so the generator
		// stops freezing or dissolving it.
		if (Vector3.Distance(transform.position, generator.transform.position) > 50) {
			generator.RemoveCloud(this);
			Destroy (gameObject);
		}
		if (isFrozen == false) {
			myRigidbody.MovePosition(transform.position + direction * Time.deltaTime);
		}
		// lastTimeFrozen is refreshed on every Freeze call, so a ray held on the cloud keeps all
		// clouds frozen. The thaw comes 3 seconds after the last hit.
		if (isFreezeRayFrozen && Time.time - lastTimeFrozen > 3) {
			isFreezeRayFrozen = false;
			generator.SetIsFrozen (false);
		}
	}

	IEnumerator CheckForFire() {
		while (true) {
			Collider[] colliders = Physics.OverlapBox(transform.position + fireCheckPosition, fireCheckDimensions * 0.5f);
			foreach (Collider c in colliders) {
				if (c.tag.Equals("Fire")) {
					// Nothing here clears isHeated, so once the cloud has touched fire it stays
					// heated.
					isHeated = true;
					MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
					foreach (MeshRenderer mr in mrs) {
						mr.material.mainTexture = warmTex;
						mr.material.color = warmColor;
					}
				}
			}
			yield return new WaitForSeconds(1f);
		}
	}

	IEnumerator CreateCloud () {
		float t;
		// t advances by frame time, so the scale grows linearly from zero to one over about a
		// second. The line after the loop sets the exact full scale, since the last t is below 1.
		for (t=0; t<1; t+=Time.deltaTime) {
			transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
			yield return null;
		}
		transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, 1f);
	}

	public void SetDirection (Vector3 newDirection) {
		direction = newDirection;
	}

	public void SetGenerator (CloudGenerator newGenerator) {
		generator = newGenerator;
	}
	
	public void OnBlow(Vector3 blowerPos, int blowerRot) {
		// Negative rotations wrap into 0 to 3; for example, -1 becomes 3. Rotation 0 blows toward
		// -Z, 1 toward -X and 2 toward +Z, and anything else toward +X. The vertical component is
		// kept.
		while (blowerRot < 0) {
			blowerRot += 4;
		}
		if (blowerRot == 0) {
			StartCoroutine (OnBlowDelay (new Vector3(0, direction.y, -1)));
		} else if (blowerRot == 1) {
			StartCoroutine (OnBlowDelay (new Vector3(-1, direction.y, 0)));
		} else if (blowerRot == 2) {
			StartCoroutine (OnBlowDelay (new Vector3(0, direction.y, 1)));
		} else {
			StartCoroutine (OnBlowDelay (new Vector3(1, direction.y, 0)));
		}
	}

	IEnumerator OnBlowDelay (Vector3 newDirection) {
		// Each blow runs its own coroutine, so several blows within onBlowDelay take effect in the
		// order their waits finish.
		yield return new WaitForSeconds (onBlowDelay);
		direction = newDirection;
	}

	public void Freeze () {
		// Only a moving cloud starts a freeze. An already frozen cloud just records the time,
		// which matters only if it holds the thaw timer.
		if (isFrozen == false) {	
			isFreezeRayFrozen = true;
			generator.SetIsFrozen (true);
		}
		lastTimeFrozen = Time.time;
	}

	public void FreezeCloud () {
		isFrozen = true;
		GetComponent<Collider>().isTrigger = false;
		MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer mr in mrs) {
			mr.material.mainTexture = iceTex;
			mr.material.color = iceColor;
		}
	}

	public void UnFreezeCloud () {
		isFrozen = false;
		GetComponent<Collider>().isTrigger = true;
		MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer mr in mrs) {
			mr.material.mainTexture = normalTex;
			mr.material.color = normalColor;
		}
	}

	public bool IsHeated () {
		return isHeated;
	}

	public bool IsFrozen () {
		return isFrozen;
	}

	public void DissolveCloud (float delayTime) {
		StartCoroutine (DissolveCloudIE (delayTime));
	}

	IEnumerator DissolveCloudIE (float delayTime) {
		yield return new WaitForSeconds (delayTime);
		// Waits for the dissolve effect to finish before destroying the object.
		yield return StartCoroutine(InkedUtils.Dissolve(gameObject, 1f, 2f));
		Destroy (gameObject);
	}
}
