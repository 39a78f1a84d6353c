/*
 * Lets Samuel pick up, carry and drop an object with the interact button. Static fields shared by
 * every Pickable hold which object is held and whether a pick-up animation is running, so only one
 * object can be in hand at a time. Update shows the interact icon and starts PickUpObject, which
 * turns Samuel, then parents the object to a hand and makes its rigidbody kinematic. Dropping is
 * requested in Update or by DropPickable and carried out in LateUpdate, which undoes the parenting
 * and turns physics back on.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]
public class Pickable : MonoBehaviour
{
    public enum PickType { RightHand, BothHands }

    /// <summary>
    /// These statics are shared by all instances. OnDestroy clears them if the held object is
    /// destroyed, so the player can pick up again.
    /// </summary>
    public static bool anyObjectPicked = false;
    public static bool isPicking;
    public static GameObject picked;

    [Tooltip("Whether you can pick this object up.")]
    public bool canPick = true;
    [Tooltip("Determines where the object will be placed after it is picked up.")]
    public PickType pickType;
    [Tooltip("Tag to override the output from Script API.")]
    public string pickableTag;
    [Tooltip("Where the object will be after it is picked up in local space of Samuel's hand.")]
    public Vector3 inHandPos;
    [Tooltip("Rotation of the object after it is picked up in local space of Samuel's hand.")]
    public Vector3 inHandRot;

    private bool isPicked;
    private GameObject interactIconGO;
    private InteractIcon interactIcon;
    private Vector3 startRot;
    private bool lateDropPickable;

    private void Start()
    {
        interactIconGO = Instantiate(InkedPrefabs.inkedPrefabs.interactIconPrefab, transform.position + new Vector3(0f, 1f, 0f), InkedPrefabs.inkedPrefabs.interactIconPrefab.transform.rotation);
        interactIcon = interactIconGO.GetComponent<InteractIcon>();
        interactIcon.parentTran = transform;
        // Kept as euler angles and put back when the object is dropped.
        startRot = transform.eulerAngles;
    }

    private void Update()
    {
        // Nothing is handled while any object's pick-up animation runs or while Samuel has no
        // control.
        if (isPicking || !Samuel.samuelController.CanControl())
        {
            return;
        }

        if (!isPicked)
        {
            if(canPick && Vector3.Distance(Samuel.samuelTran.position, transform.position) < 2f)
            {               
                // A held object or a snapped object elsewhere shows the crossed-out hand instead.
                if(!anyObjectPicked && !SnapOnBase.AnyObjectSnapped())
                {
                    interactIcon.EnableIcon(true, true);
                    if (InkedInput.InteractButtonDown())
                    {
                        // Marks the button press as used for this frame.
                        InkedInput.interactedThisFrame = true;
                        //anyObjectPicked is set to true when the object is picked. Immedialtely setting it here to prevent picking two objects simultaneously during pickup animation time.
                        isPicked = true;
                        anyObjectPicked = true;
                        picked = gameObject;
                        interactIcon.EnableIcon(false, true);
                        Samuel.Pick(this);
                        isPicking = true;
                        StartCoroutine(PickUpObject());
                    }
                } else
                {
                    interactIcon.EnableIcon(true, false);
                }

            } else
            {
                interactIcon.EnableIcon(false, true);
            }
        }
        else if(isPicked && InkedInput.InteractButtonDown())
        {
            InkedInput.interactedThisFrame = true;
            DropPickable();
            // Control is removed for 0.6 s after a drop and then restored by the controller's
            // delayed coroutine.
            Samuel.samuelController.CanControl(false);
            Samuel.samuelController.StartCoroutine(Samuel.samuelController.DelayedCanControlIE(0.6f, true));
        }
    }

    private void LateUpdate()
    {
        //DropPickable is called in LateUpdate to make sure that LateUpdate from script handling angle is finished first.
        if(lateDropPickable)
        {
            lateDropPickable = false;
            isPicked = false;
            anyObjectPicked = false;
            picked = null;
            // The collider comes back two frames later, not at once.
            StartCoroutine(EnableCollider());
            transform.SetParent(null);
            // With no parent after the line above, these local angles are the world rotation the
            // object had at Start.
            transform.localEulerAngles = startRot;

            GetComponent<Rigidbody>().useGravity = true;
            GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    private IEnumerator EnableCollider()
    {
        yield return null;
        yield return null;
        GetComponent<Collider>().enabled = true;
    }

    /// <summary>
    /// The full pick-up takes about one second: 0.3 s turning and moving Samuel, 0.4 s waiting,
    /// then 0.3 s after the object is attached.
    /// </summary>
    private IEnumerator PickUpObject()
    {
        Samuel.samuelController.CanControl(false);

        float time = 0f;
        while (time < 0.3f)
        {
            Vector3 towardSnapOn = transform.position - Samuel.samuelTran.position;
            Vector3 towardSnapOnLocal = Samuel.samuelTran.InverseTransformDirection(towardSnapOn);
            // This is the signed angle, in radians, to the object in Samuel's local frame.
            // Multiplied by 720 and the frame time, it gives the turn in degrees. For example, an
            // object 90 degrees to the right gives about 1.57, which is about 18.8 degrees in a
            // 1/60 s frame.
            float turnAmount = Mathf.Atan2(towardSnapOnLocal.x, towardSnapOnLocal.z);
            Samuel.samuelTran.Rotate(0f, turnAmount * 720f * Time.deltaTime, 0f);
            // Samuel is pulled toward the point one unit short of the object at 2 units per
            // second, keeping his own height.
            Vector3 samTargetPos = transform.position - towardSnapOn.normalized;
            samTargetPos.y = Samuel.samuelTran.position.y;
            Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, samTargetPos, 2f * Time.deltaTime);
            yield return null;
            time += Time.deltaTime;
        }


        if (pickableTag == "Tumbleweed")
        {
            Samuel.ToggleCarryTumbleweed(true);
        }

        yield return new WaitForSeconds(0.4f);

        if (pickType == PickType.RightHand)
        {
            transform.SetParent(Samuel.rightHand.transform);
        } 
        else
        {
            transform.SetParent(Samuel.samuelTran);
        }
        transform.localPosition = inHandPos;
        transform.localEulerAngles = inHandRot;
        // While held, the object has no collider and no gravity, and it is kinematic, so it just
        // follows the parent.
        GetComponent<Collider>().enabled = false;
        GetComponent<Rigidbody>().useGravity = false;
        GetComponent<Rigidbody>().isKinematic = true;

        yield return new WaitForSeconds(.3f);

        Samuel.samuelController.CanControl(true);
        isPicking = false;
    }

    /// <summary>
    /// Only the carry flag changes here. The rest of the drop happens in the next LateUpdate.
    /// </summary>
    public void DropPickable()
    {
        lateDropPickable = true;

        if (pickableTag == "Tumbleweed")
        {
            Samuel.ToggleCarryTumbleweed(false);
        }
    }

    /// <summary>
    /// Check if the object is picked up.
    /// </summary>
    /// <returns>Returns true if the object is picked up and false otherwise.</returns>
    public bool IsPicked()
    {
        // The isPicking flag is shared, so this stays false until the pick-up animation has
        // finished.
        return isPicked && !isPicking;
    }

    private void OnDestroy()
    {
        if(isPicked)
        {
            anyObjectPicked = false;
            picked = null;
            isPicking = false;
        }

        if(pickableTag == "Tumbleweed" && Samuel.samuel != null)
        {
            Samuel.ToggleCarryTumbleweed(false);
        }
        Destroy(interactIconGO);
    }
}
