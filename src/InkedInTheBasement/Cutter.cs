/*
 * Spins a physics-driven cutter whose looping sound follows its spin rate, brakes it while a
 * turbine blows at it from either diagonal side, and kills Samuel on contact while it spins fast.
 * Every frame the drag is first reset low and then raised only if a qualifying turbine is found,
 * so the brake lasts only as long as such a turbine stays there.
 */
using UnityEngine;

public class Cutter : MonoBehaviour {

	[FMODUnity.EventRef]
	public string soundClip1 = "event:/Inked/Act 3/Misc/Wind platform";
	private FMOD.Studio.EventInstance soundEvent;
	private FMOD.Studio.ParameterInstance soundParam;

	void Start() {
		soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClip1);
		FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
		// The RPM parameter handle is fetched once here and written every frame in Update.
		soundEvent.getParameter("RPM", out soundParam);
		soundEvent.start();
	}

	void Update() {

		// Signed value, so spin the other way gives a negative RPM; e.g. 1.5 rad/s of angular
		// velocity gives 3.
		soundParam.setValue(2 * this.GetComponent<Rigidbody>().angularVelocity.y);
		GetComponent<Rigidbody>().angularDrag = 0.1f;
        for (int i =0; i < DrawnObjects.drawnObjects.transform.childCount;i++)
        {
            GameObject drawnObject = DrawnObjects.drawnObjects.transform.GetChild(i).gameObject;
            if (drawnObject.GetComponent<DrawnObject>()!=null)
            {
                if (drawnObject.GetComponent<DrawnObject>().drawnObjectType == Sketch.SketchType.Turbine)
                {
                    if (drawnObject.transform.position.x < transform.position.x)
                    {
                        if (drawnObject.transform.position.z > transform.position.z)
                        {
                            // A turbine at lower x and higher z brakes only at blower rotation 0;
                            // one at higher x and lower z brakes only at rotation 2.
                            if (drawnObject.GetComponent<Blower>().blowerRotation==0)
                            {
                                GetComponent<Rigidbody>().angularDrag = 2f;
                            }
                            continue;
                        }
                    }
                    if (drawnObject.transform.position.x > transform.position.x)
                    {
                        if (drawnObject.transform.position.z < transform.position.z)
                        {
                            if (drawnObject.GetComponent<Blower>().blowerRotation == 2)
                            {
                                GetComponent<Rigidbody>().angularDrag = 2f;
                            }
                        }
                    }
                }
            }
        }
		
	}

	void OnCollisionEnter(Collision collision) {
		if (collision.gameObject.Equals(Samuel.samuel)) {
			// Die if hit cutter in fast speed
			if (GetComponent<Rigidbody>().angularVelocity.y>3f) {
				Samuel.SamDie(SamuelDeathType.Spikes);
			}
		}
	}
}
