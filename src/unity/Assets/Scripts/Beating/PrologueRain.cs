/*
 * Keeps a rain particle system 30 units above the camera each frame, with emission off at start
 * and switched by ToggleRain.
 */
using UnityEngine;

public class PrologueRain : MonoBehaviour
{
	public ParticleSystem rainParticle;

	void Start ()
	{
		ParticleSystem.EmissionModule emission = rainParticle.emission;

		emission.enabled = false;
	}

	void Update ()
	{
		rainParticle.transform.position = CameraFollow.cameraFollow.transform.position + 30 * Vector3.up;
	}

	public void ToggleRain(bool isRaining)
	{
		ParticleSystem.EmissionModule emission = rainParticle.emission;

		emission.enabled = isRaining;
	}
}
