/*
 * Lets Samuel mount a wheel on a well and turn it to raise a bucket. While the wheel is unmounted,
 * standing near the well with the wheel also near it shows an interact icon and blocks normal
 * snapping. Pressing interact fixes the wheel at its well pose, snaps Samuel on and reports the
 * solve. After that, the wheel's WellAngle drives the bucket height and the well rotation, and the
 * barrel is drinkable above 150.
 */
using UnityEngine;

public class WellPuzzle : RememberIsDone
{
  public SnapOnWheel snapOnWheel;
  public Transform bucketTransform;
  public Vector3 wheelWellPos, wheelWellRot;
  public Transform wellTransform;
  public WaterBarrel waterBarrel;

  public float maxWheelDistance = 2;

  /// <summary>
  /// This is also the done state that checkpoints save and restore through IsDone and
  /// OnCheckpointLoad.
  /// </summary>
  bool isWheelDone = false;
  GameObject interactIconGO;
  InteractIcon interactIcon;
  Vector3 bucketStartPos, wheelStartPos;
  Quaternion wellStartRot, wheelStartRot;


  void Start()
  {
    interactIconGO = (GameObject)Instantiate(InkedPrefabs.inkedPrefabs.interactIconPrefab,
    transform.position + new Vector3(0, 1f, 0), InkedPrefabs.inkedPrefabs.interactIconPrefab.transform.rotation);
    interactIcon = interactIconGO.GetComponent<InteractIcon>();
    interactIcon.parentTran = transform;

    // The bucket starts 2 units down along its own axes, and the position after that drop is the
    // base for the lift in Update.
    bucketTransform.Translate(Vector3.down * 2);
    bucketStartPos = bucketTransform.transform.position;
    wellStartRot = wellTransform.rotation;
    wheelStartPos = snapOnWheel.transform.position;
    wheelStartRot = snapOnWheel.transform.rotation;
  }


  void Update()
  {

    if (!isWheelDone)
    {

      // Both the wheel and Samuel must be within maxWheelDistance of the well; otherwise the icon
      // hides and the wheel can snap normally again.
      if (Vector3.Distance(transform.position, snapOnWheel.transform.position) < maxWheelDistance && Vector3.Distance(Samuel.samuelTran.position, transform.position) < maxWheelDistance)
      {
        interactIcon.EnableIcon(true, true);
        snapOnWheel.canSnapOn = false;

        if (InkedInput.InteractButtonDown())
        {
          snapOnWheel.CancelSnapOn();
          snapOnWheel.wheelPhase = SnapOnWheel.WheelPhase.OnWell;
          snapOnWheel.GetComponent<Rigidbody>().isKinematic = true;
          snapOnWheel.GetComponentInChildren<Collider>().enabled = false;
          snapOnWheel.transform.position = transform.position + wheelWellPos;
          snapOnWheel.transform.eulerAngles = wheelWellRot;
          snapOnWheel.SnapOn();
          isWheelDone = true;
          interactIcon.EnableIcon(false, true);
          DeathValley.OnPuzzleSolved(0.2f);
          snapOnWheel.canSnapOn = true;
        }
      }
      else
      {
        interactIcon.EnableIcon(false, true);
        snapOnWheel.canSnapOn = true;
      }
    }

    // Move wheel and water bucket
    else
      if (snapOnWheel.IsSnappedOn())
    {
      // A WellAngle of 180 lifts the bucket 2 units and turns the well two full turns; for
      // example, 90 gives 1 unit and 360 degrees.
      bucketTransform.position = bucketStartPos + 2 * Vector3.up * (snapOnWheel.WellAngle() / 180f);
      wellTransform.rotation = wellStartRot * Quaternion.Euler(2 * 360 * snapOnWheel.WellAngle() / 180f, 0, 0);
    }

    // Drinkable
    if (snapOnWheel.WellAngle() > 150)
      waterBarrel.canDrink = true;
    else
      waterBarrel.canDrink = false;
  }

  public override bool IsDone()
  {
    return isWheelDone;
  }

  /// <summary>
  /// Only the done flag is restored, and the wheel returns to its start pose only while its phase
  /// is OnHinge.
  /// </summary>
  public override void OnCheckpointLoad(bool newIsDone)
  {
    isWheelDone = newIsDone;
    if (snapOnWheel.wheelPhase == SnapOnWheel.WheelPhase.OnHinge)
    {
      snapOnWheel.transform.position = wheelStartPos;
      snapOnWheel.transform.rotation = wheelStartRot;
    }
  }
}
