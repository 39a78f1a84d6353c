/*
 * Base for objects that Samuel attaches to with the interact button. Update shows the interact
 * icon when he is in range and snaps on a press; while snapped, the next press cancels. The static
 * anyObjectSnapped flag is shared by every subclass, so only one object can be snapped at a time.
 * Snapping is also refused while Pickable.anyObjectPicked is set. Subclasses that override Start
 * need to call the base version to create the icon.
 */
using UnityEngine;

public abstract class SnapOnBase : MonoBehaviour {

	protected bool isSnappedOn = false;
	/// <summary>
	/// Being static, this one flag spans every snap-on object.
	/// </summary>
	protected static bool anyObjectSnapped = false;

	public bool canSnapOn = true;
	public float snapDistance = 2f;

	protected GameObject interactIconGO;
	protected InteractIcon interactIcon;

	public virtual void Start() {
        interactIconGO = (GameObject)Instantiate(InkedPrefabs.inkedPrefabs.interactIconPrefab, transform.position + new Vector3(0f, 1f, 0f), InkedPrefabs.inkedPrefabs.interactIconPrefab.transform.rotation);
        interactIcon = interactIconGO.GetComponent<InteractIcon>();
        interactIcon.parentTran = transform;
    }

	public virtual void Update() {
		if (!isSnappedOn) {
			if(CheckSnapOn()){
				if (!anyObjectSnapped && !Pickable.anyObjectPicked) {
					interactIcon.EnableIcon(true);
					if (InkedInput.InteractButtonDown ()) {
						SnapOn ();
					}
				} else {
                    // Another object is snapped or picked, so the icon is shown with its second
                    // flag false and presses are ignored.
                    interactIcon.EnableIcon(true, false);
                }
			}
			else{
                interactIcon.EnableIcon(false);
			}
		} else {
			if (InkedInput.InteractButtonDown()) {
				CancelSnapOn ();
			}
		}
	}

	public virtual bool CheckSnapOn(){
		return Samuel.isAlive && canSnapOn && Vector3.Distance (Samuel.samuelTran.position, transform.position) < snapDistance;
	}

	public virtual void SnapOn(){
		anyObjectSnapped = true;
		isSnappedOn = true;
		Samuel.samuelController.CanControl (false);
		interactIcon.EnableIcon(false);
		Samuel.SnapOn (this);
		InkedInput.interactedThisFrame = true;
	}

	public virtual void CancelSnapOn(){
		anyObjectSnapped = false;
		isSnappedOn = false;
		Samuel.samuelController.CanControl (true);
		Samuel.SnapOn (null);
		InkedInput.interactedThisFrame = true;
    }

    public virtual void CancelSnapOnImmediate() {
        CancelSnapOn();
    }

    public bool IsSnappedOn() {
		return isSnappedOn;
	}

	public static bool AnyObjectSnapped(){
		return anyObjectSnapped;
	}

    public void OverrideUseHandParent(Transform newParent) {
        interactIcon.parentTran = newParent;
    }

    public virtual void OnDisable() {
        if (interactIcon != null) {
            interactIcon.EnableIcon(false);
        }
    }

	public virtual void OnDestroy() {
		// Cancelling here resets the shared flag and returns control to Samuel before the icon is
		// destroyed.
		if (isSnappedOn) {
			CancelSnapOn ();
		}
		Destroy (interactIconGO);
	}

}
