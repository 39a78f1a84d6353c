/*
 * Five seconds after Start, polls every frame for a DrawnRealWind object within areaRadius. On the
 * first hit it marks itself done, then tips and lifts the bottle and blows the cap away from the
 * wind. It also plays the optional voice line and pulls the wind object to the bottle over about a
 * second. The bottle motion then grows an ink charge, which waits for Samuel to come within 5
 * units, grants charges and fades out. isDone feeds checkpoint saving through IsDone, and a load
 * with false stops everything, restores the bottle and restarts the wait.
 */
using UnityEngine;
using System.Collections;

public class InkBottle : RememberIsDone
{
    public Transform bottle;
    public Transform cap;
    public GameObject inkCharge;
    public float areaRadius = 20;
    public ChargeType chargeType;
    public SicknessEvent voiceline;

    /// <summary>
    /// Captured in Start so a checkpoint reset can put the bottle back.
    /// </summary>
    private Quaternion startRot;
    private Vector3 startPos;

    private bool isDone;

    private void Start()
    {
        startRot = bottle.rotation;
        startPos = bottle.position;
        // The charge stays hidden at zero scale until MoveBottle grows it.
        inkCharge.transform.localScale = Vector3.zero;
        StartCoroutine(CheckForWind());
    }

    private IEnumerator CheckForWind()
    {
        yield return new WaitForSeconds(5);
        DrawnRealWind wind;
        while (true)
        {
            // Only the one object returned by FindObjectOfType is checked each frame; other wind
            // objects in the scene are not tested.
            wind = FindObjectOfType<DrawnRealWind>();
            if (wind != null)
            {
                if (Vector3.Distance(transform.position, wind.transform.position) < areaRadius)
                {
                    isDone = true;
                    StartCoroutine(MoveBottle());
                    StartCoroutine(MoveCap(wind.transform.position));
                    if (voiceline != null)
                    {
                        voiceline.OnSwitch(null);
                    }

                    Vector3 startWindPos = wind.transform.position;
                    // i grows by frame time, so the pull lasts about one second. The null check
                    // covers the wind object being destroyed mid-pull.
                    for (float i = 0; i < 1; i = i + Time.deltaTime)
                    {
                        if (wind != null)
                        {
                            wind.transform.position = Vector3.Lerp(startWindPos, transform.position, i);
                        }
                        yield return null;
                    }
                    // Polling ends after the first trigger, so the bottle fires once per Start.
                    break;
                }
            }
            yield return null;
        }
    }

    private IEnumerator MoveBottle()
    {
        Quaternion startRot = bottle.rotation;
        // Over about 1 s the bottle turns −90° about its local x axis and rises one unit; the
        // charge then scales to full size over about 0.25 s.
        Quaternion endRot = startRot * Quaternion.Euler(-90, 0, 0);
        Vector3 startPos = bottle.position;
        Vector3 endPos = startPos + Vector3.up;
        for (float i = 0; i < 1; i = i + Time.deltaTime)
        {
            bottle.position = Vector3.Lerp(startPos, endPos, i);
            bottle.rotation = Quaternion.Lerp(startRot, endRot, i);
            yield return null;
        }
        for (float i = 0; i < 1; i = i + 4 * Time.deltaTime)
        {
            inkCharge.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, i);
            yield return null;
        }
        StartCoroutine(AbsorbCharge());
    }

    private IEnumerator MoveCap(Vector3 windPosition)
    {
        Vector3 startPos = cap.position;
        // The cap moves 2 units straight away from the wind over about 0.5 s; for example, with
        // the wind at the origin and the cap at (3,0,0), it ends at (5,0,0).
        Vector3 endPos = startPos + 2 * (startPos - windPosition).normalized;
        for (float i = 0; i < 1; i = i + 2 * Time.deltaTime)
        {
            cap.position = Vector3.Lerp(startPos, endPos, i);
            yield return null;
        }
    }

    private IEnumerator AbsorbCharge()
    {
        // No timeout: the charge waits indefinitely for Samuel.
        while (Vector3.Distance(Samuel.samuelTran.position, inkCharge.transform.position) > 5)
        {
            yield return null;
        }
        //Actual charges
        if (chargeType == ChargeType.Line && ObjectsScript.objectsScript.ChargesMax((int)ChargeType.Line) < 3)
        {
            // A Line charge adds a charge slot only while ChargesMax for Line is below 3; the
            // projectile and ChargePlus below apply to every charge type.
            ObjectsScript.objectsScript.AddCharge((int)ChargeType.Line);
        }
        ObjectCreationProjectile.CreateProjectile((int)chargeType, inkCharge.transform.position, false, 0);
        ObjectsScript.objectsScript.ChargePlus((int)chargeType);

        Vector3 startScale = inkCharge.transform.localScale;
        Color color = inkCharge.GetComponent<Renderer>().material.color;
        // Over about 0.25 s the charge shrinks to half size while alpha falls to 0; the loop stops
        // before i reaches 1, so alpha is set to exactly 0 afterwards.
        for (float i = 0; i < 1; i = i + 4 * Time.deltaTime)
        {
            inkCharge.transform.localScale = (1f - (i / 2f)) * startScale;
            color = new Color(color.r, color.g, color.b, 1 - i);
            inkCharge.GetComponent<Renderer>().material.color = color;
            yield return null;
        }
        color = new Color(color.r, color.g, color.b, 0);
        inkCharge.GetComponent<Renderer>().material.color = color;
    }

    public override bool IsDone()
    {
        return isDone;
    }

    public override void OnCheckpointLoad(bool newIsDone)
    {
        // A load that reports done leaves the current state unchanged. Otherwise all coroutines
        // stop, alpha and the bottle pose are reset, and Start is re-run to hide the charge and
        // restart the 5 s wait.
        if (!newIsDone)
        {
            isDone = false;
            StopAllCoroutines();
            Color color = inkCharge.GetComponent<Renderer>().material.color;
            color.a = 1;
            inkCharge.GetComponent<Renderer>().material.color = color;

            bottle.rotation = startRot;
            bottle.position = startPos;

            Start();
        }
    }
}
