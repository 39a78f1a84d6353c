/*
 * A switchable ray that, while on, casts one ray per source offset each frame along
 * raySourcesDirection and acts on the first hit. A hit on Samuel's non-trigger collider kills him
 * by freezing; otherwise any IFreezable it hits is frozen. The hit distance sets the particle
 * lifetime, so the visible beam ends where it hits. A looping sound runs from Start, with its End
 * parameter at 1 while on and 5 while off.
 */
using UnityEngine;

public class FreezeRay : Switchable {

    public Vector3[] raySourceOffsets;
    public Vector3 raySourcesDirection;
	public float maxDistance = 4;

	bool isOn;
	ParticleSystem ps;
	ParticleSystem.EmissionModule psEmission;

	[FMODUnity.EventRef]
	public string soundClip = "event:/Inked/Act 2/Frostland/Machinery/Freeze machine";
	private FMOD.Studio.EventInstance soundEvent;
	private FMOD.Studio.ParameterInstance soundParam;
	// Use this for initialization
	void Start () {
		ps = GetComponentInChildren<ParticleSystem>();
		psEmission = ps.emission;
		psEmission.enabled = false;
		
		soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClip);
		FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
		soundEvent.getParameter("End", out soundParam);
		// Starts in the off state, matching the emission disabled above.
		soundParam.setValue(5);
		soundEvent.start();
	}
	
	// Update is called once per frame
	void Update () {
		if (!isOn) {
			return;
		}

		bool hitSomething = false;
		foreach (Vector3 rayOffset in raySourceOffsets) {
			RaycastHit rch = new RaycastHit();
			if (Physics.Raycast(transform.position + rayOffset, raySourcesDirection, out rch, maxDistance)) {
				hitSomething = true;
				if (rch.collider.gameObject.Equals(Samuel.samuel) && !rch.collider.isTrigger) {
					Samuel.SamDie(SamuelDeathType.Freeze);
				} else if (rch.collider.GetComponent<IFreezable>() != null) {
					rch.collider.GetComponent<IFreezable>().Freeze();
				}
				// Example: a hit 2 units away gives a lifetime of 2 / 5 = 0.4 seconds.
				ps.startLifetime = Vector3.Distance(rch.point, transform.position) / 5f;
                // Only the first offset that hits is used; offsets after it are not cast this
                // frame.
                break;
			}
		}

		if (!hitSomething) {
			// With no hit, the default maxDistance of 4 gives 0.8 seconds.
			ps.startLifetime = maxDistance / 5f;
		}
	}

	public override void OnSwitch(Switch newSwitch) {
		if (!isOn) {
			isOn = true;

			ParticleSystem.EmissionModule psEmissionModule = ps.emission;
			psEmissionModule.enabled = true;
			soundParam.setValue(1);
			soundEvent.start();
		} else {
			isOn = false;
			
			ParticleSystem.EmissionModule psEmissionModule = ps.emission;
			psEmissionModule.enabled = false;
			soundParam.setValue(5);
		}
	}

	public bool IsOn() {
		return isOn;
	}
}
