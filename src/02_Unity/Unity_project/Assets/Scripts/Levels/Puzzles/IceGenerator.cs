/*
 * Spawns an ice cube each time a switch fires, swinging a lid and lifting the cube from
 * spawnPosition to finalPosition, both offsets from this object. OnSwitch starts SpawnIceCube.
 * That coroutine first starts dissolving whatever cube sits in the current slot of a five-entry
 * ring, then puts the new cube in that slot. The index advances only after the whole lid and lift
 * animation has finished, and the triggering switch is reset at that point so it can fire again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class IceGenerator : Switchable
{
	public Transform lid;
	public Vector3 spawnPosition;
	public Vector3 finalPosition;

	public GameObject optionalCreationPrefab;
	int spawnedIcecubeIndex;
	public bool canSnapOn = true;

	[FMODUnity.EventRef]
	public string soundClip = "event:/Inked/Act 2/Frostland/Machinery/Cube machine open";

	/// <summary>
	/// Ring of live cubes: with five slots, the sixth spawn reuses slot 0 and dissolves the first
	/// cube.
	/// </summary>
	GameObject[] spawnedIcecube = new GameObject[5];


    public override void OnSwitch(Switch newSwitch)
	{
		lastSwitch = newSwitch;

		StartCoroutine(SpawnIceCube());
	}


	IEnumerator SpawnIceCube ()
	{
		// On the first five spawns the slot is still null, and DissolveOldestIcecube returns at
		// once.
		StartCoroutine(DissolveOldestIcecube(spawnedIcecube[spawnedIcecubeIndex]));

		if (optionalCreationPrefab != null)
		{
			spawnedIcecube[spawnedIcecubeIndex] = Instantiate(optionalCreationPrefab, transform.position + spawnPosition, Quaternion.identity);
		}
		else
		{
			spawnedIcecube[spawnedIcecubeIndex] = Instantiate(InkedPrefabs.inkedPrefabs.iceCubePrefab, transform.position + spawnPosition, Quaternion.identity);
		}

		spawnedIcecube[spawnedIcecubeIndex].GetComponent<SnapOnCube>().canSnapOn = canSnapOn;

		Rigidbody r = spawnedIcecube[spawnedIcecubeIndex].GetComponent<Rigidbody>();
		// Kinematic while MovePosition carries the cube up, so gravity and collisions do not act
		// on the scripted motion; physics takes over once it reaches finalPosition.
		r.isKinematic = true;

		Quaternion startRot = Quaternion.Euler(100, 0, 0);
		Quaternion endRot = Quaternion.identity;

		for (float i = 0; i < 1; i += Time.deltaTime)
		{
			lid.localRotation = Quaternion.Lerp(startRot, endRot, i);
			yield return new WaitForFixedUpdate();
		}

		//open sound
		FMOD.Studio.EventInstance soundEvent = RuntimeManager.CreateInstance(soundClip);
		RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, Samuel.samuelRigid);
		soundEvent.setParameterValue("Strength", 0.5f);
		soundEvent.start();

		for (float i = 0; i < 1; i += Time.deltaTime)
		{
			r.MovePosition(Vector3.Lerp(transform.position + spawnPosition, transform.position + finalPosition, i));
			yield return new WaitForFixedUpdate();
		}

		r.isKinematic = false;

		for (float i = 0; i < 1; i += Time.deltaTime)
		{
			lid.localRotation = Quaternion.Lerp(endRot, startRot, i);
			yield return new WaitForFixedUpdate();
		}

		//close sound
		if (soundEvent != null)
		{
			soundEvent.release();
			soundEvent = null;
		}
		soundEvent = RuntimeManager.CreateInstance(soundClip);
		RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, Samuel.samuelRigid);
		soundEvent.setParameterValue("Strength", 0.3f);
		soundEvent.start();

		// Wraps at the array length: index 4 becomes (4 + 1) % 5 = 0.
		spawnedIcecubeIndex = (spawnedIcecubeIndex + 1) % spawnedIcecube.Length;

		if (lastSwitch != null)
		{
			lastSwitch.ResetSwitch();
		}

		yield return new WaitForSeconds(2);

		if (soundEvent != null)
		{
			soundEvent.release();
			soundEvent = null;
		}
	}


	IEnumerator DissolveOldestIcecube (GameObject oldestIcecube)
	{
		if (oldestIcecube == null)
		{
			yield break;
		}

		yield return StartCoroutine(InkedUtils.Dissolve(oldestIcecube, 1, 1));

		//delete oldest icecube
		foreach (Collider c in oldestIcecube.GetComponentsInChildren<Collider>())
		{
			// Colliders are switched off only after the dissolve finishes, and the cube is
			// destroyed ten seconds later.
			c.enabled = false;
			c.isTrigger = true;
		}

		yield return new WaitForSeconds(10);

		Destroy(oldestIcecube);
	}
}
