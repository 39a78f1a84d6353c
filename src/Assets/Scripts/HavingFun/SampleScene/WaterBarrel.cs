/*
 * A drinking spot. While Samuel is within drinkRadius and drinking is allowed, it shows an
 * interact icon. On the interact button it calls DeathValley.OnWaterDrink, plays a sound and
 * shifts the music. A one-time barrel then switches to offMaterial and stops offering drinks.
 * Checkpoints store canDrink through IsDone and restore it through OnCheckpointLoad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterBarrel : RememberIsDone {

    public bool canDrink = true;
    public bool oneTimeUse;
    public float drinkRadius = 2f;
    [FMODUnity.EventRef]
    public string soundClip = "event:/Inked/Act 2/Desert/Water/Water drinking";

    public FMODUnity.StudioEventEmitter eventEmitterAmbient;
    public FMODUnity.StudioEventEmitter eventEmitterAction;

    public Material offMaterial;
    GameObject interactIconGO;
    InteractIcon interactIcon;

    /// <summary>
    /// The renderer's material as it was at Start, put back when a checkpoint makes the barrel
    /// drinkable again.
    /// </summary>
    Material onMaterial;

    void Start() {
        // The icon is a separate object placed one unit above the barrel, with this transform as
        // its parentTran.
        interactIconGO = (GameObject)Instantiate(InkedPrefabs.inkedPrefabs.interactIconPrefab, transform.position + new Vector3(0, 1, 0), InkedPrefabs.inkedPrefabs.interactIconPrefab.transform.rotation);
        interactIcon = interactIconGO.GetComponent<InteractIcon>();
        interactIcon.parentTran = transform;
        interactIcon.EnableIcon(false, true);
        onMaterial = GetComponent<Renderer>().material;
    }

    void Update() {
        if (canDrink && Vector3.Distance(Samuel.samuelTran.position, transform.position) < drinkRadius) {
            interactIcon.EnableIcon(true, true);
            if (InkedInput.InteractButtonDown()) {
                // Sets the shared flag marking that this frame's interact press was handled.
                InkedInput.interactedThisFrame = true;
                DrinkWater();
            }
        } else {
            interactIcon.EnableIcon(false, true);
        }
    }

    void DrinkWater() {
        if (oneTimeUse) {
            canDrink = false;
            GetComponent<Renderer>().material = offMaterial;
        }
        DeathValley.OnWaterDrink();
        FMODUnity.RuntimeManager.PlayOneShot(soundClip, transform.position);
        StartCoroutine(MusicSwap());
    }

    IEnumerator MusicSwap() {
        if (eventEmitterAction != null) {
            // The action emitter's End parameter goes to 5 at once and the ambient emitter's to 1
            // three seconds later. Either emitter may be left unassigned.
            eventEmitterAction.SetParameter("End", 5);
        }
        yield return new WaitForSeconds(3);
        if (eventEmitterAmbient != null) {
            eventEmitterAmbient.SetParameter("End", 1);
        }
    }

    public override bool IsDone() {
        return canDrink;
    }

    /// <summary>
    /// Acts only on one-time barrels that are used up, and the loaded value becomes canDrink.
    /// Loading true makes the barrel drinkable with its original material. A barrel that is already
    /// drinkable is never turned off by a load.
    /// </summary>
    public override void OnCheckpointLoad(bool newIsDone) {
        if (oneTimeUse) {
            if (!canDrink) {
                canDrink = newIsDone;
                if (!canDrink) {
                    GetComponent<Renderer>().material = offMaterial;
                } else {
                    GetComponent<Renderer>().material = onMaterial;
                }
            }
        }
    }
}
