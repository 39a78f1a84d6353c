/*
 * Plays a looping 3D sound attached to this object and acts on objects its particles hit. With
 * killSam set, a hit on Samuel or his hat kills him by heat; any other hit on an object tagged
 * IceCube melts it.
 */
using UnityEngine;

public class Burner : MonoBehaviour {

    public bool killSam;

    [FMODUnity.EventRef]
    public string soundClip = "event:/Inked/Act 2/Frostland/Machinery/Fire machine";
    private FMOD.Studio.EventInstance soundEvent;

    void Start() {
        soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClip);
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
        soundEvent.start();
    }

    void OnParticleCollision(GameObject other) {
        if (killSam && (other.Equals(Samuel.samuel) || other.Equals(Samuel.hat))) {
            Samuel.SamDie(SamuelDeathType.Heat);
        } else if (other.tag.Equals("IceCube")) {
            other.GetComponent<IceCube>().Melt();
        }
    }

    /// <summary>
    /// Stops at once and releases the sound instance made in Start, so it does not outlive the
    /// object.
    /// </summary>
    void OnDestroy() {
        if (soundEvent != null) {
            soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            soundEvent.release();
        }
    }
   
}
