/*
 * Runs a hovering security camera. A coroutine sweeps it between two preset rotations, and Update
 * spins its propellers and bobs it up and down. While Samuel stays in its trigger with a clear
 * line of sight and is alive, it fires a bullet. The bullet flies to him in about 0.2 s and then
 * kills him. isShooting keeps one shot in flight at a time.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;

public class SecurityCamera : MonoBehaviour
{
	[EventRef] public string soundClip = "event:/Inked/Act 3/Security/Laser gun";
	public Transform leftRotation, rightRotation;
	public float rotationSpeed, waitTime;
	public Transform[] propellers;
	public Transform bullet;
	Quaternion leftQuaternion, rightQuaternion;
	Vector3 startBulletLocalPos;
	bool isShooting;
	float yCounter, offsetY, lastOffsetY;

	void Start()
	{
		leftQuaternion = leftRotation.rotation;
		rightQuaternion = rightRotation.rotation;
		// A world-space offset from the camera to the bullet, added back to the camera's current
		// position on each shot.
		startBulletLocalPos = bullet.position - transform.position;

		StartCoroutine(CameraMovement());
	}

	void Update()
	{
		for (int i = 0; i < propellers.Length; i++)
		{
			// Even and odd propellers spin in opposite directions at 720 degrees per second, which
			// is two turns per second.
			float speed = i % 2 == 0 ? 720 : -720;
			propellers[i].Rotate(0, 0, speed * Time.deltaTime);
		}

		yCounter += 0.3f * Time.deltaTime;
		offsetY = 0.1f * InkedCurves.inkedCurves.sinCurve.Evaluate(yCounter);
		// Only the change in offset since the last frame is applied, so the bobbing never drifts.
		transform.position += (lastOffsetY - offsetY) * Vector3.up;
		lastOffsetY = offsetY;
	}

	IEnumerator CameraMovement()
	{
		while (true)
		{
			// Each sweep takes about 1 / rotationSpeed seconds; with rotationSpeed 0.5 it takes 2
			// s.
			for (float i = 0; i < 1; i += rotationSpeed * Time.deltaTime)
			{
				transform.rotation = Quaternion.Lerp(leftQuaternion, rightQuaternion, i);
				yield return null;
			}

			yield return new WaitForSeconds(waitTime);

			for (float i = 0; i < 1; i += rotationSpeed * Time.deltaTime)
			{
				transform.rotation = Quaternion.Lerp(rightQuaternion, leftQuaternion, i);
				yield return null;
			}

			yield return new WaitForSeconds(waitTime);
		}
	}

	void OnTriggerStay(Collider other)
	{
		if (!isShooting && other.gameObject.Equals(Samuel.samuel))
		{
			RaycastHit hit = new RaycastHit();
			// Aims 0.1 units above Samuel's pivot; the first collider hit must be Samuel for a
			// shot to fire.
			Ray ray = new Ray(transform.position, Samuel.samuelTran.position + 0.1f * Vector3.up - transform.position);
			if (Physics.Raycast(ray, out hit))
				if (hit.collider.gameObject.Equals(Samuel.samuel) && Samuel.isAlive)
					StartCoroutine(ShootBullet());
		}
	}

	IEnumerator ShootBullet()
	{
		isShooting = true;

		RuntimeManager.PlayOneShot(soundClip, transform.position);
		bullet.localScale = Vector3.one;
		bullet.LookAt(Samuel.samuelTran);
		// The step is 5 times deltaTime, so the flight lasts about 0.2 s. The end point tracks
		// Samuel, one unit above his pivot.
		for (float i = 0; i < 1; i += Time.deltaTime * 5)
		{
			bullet.position = Vector3.Lerp(transform.position + startBulletLocalPos, Samuel.samuelTran.position + Vector3.up, i);
			yield return null;
		}

		Samuel.SamDie(SamuelDeathType.Spikes);
		bullet.localScale = Vector3.zero;
		// The bullet is hidden at zero scale and sent back to the muzzle so the next shot starts
		// there.
		bullet.position = transform.position + startBulletLocalPos;
		isShooting = false;
	}
}
