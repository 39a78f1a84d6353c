/*
 * Lets the player pick up a lantern that then trails behind Samuel, tied to his right hand by a
 * two-point LineRenderer. Within 4 units the interact icon shows and the interact button starts
 * following; pressing it again drops the lantern. The static anyObjectPicked flag is shared by
 * every lantern, so only one can be picked at a time, and OnDestroy clears it if the following
 * lantern goes away. While dropped, the line's loose end sinks back toward 2 units below its
 * origin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Lantern : MonoBehaviour
{
    public float speed = 1.5f;
    public static bool anyObjectPicked;
    public bool isFollowing;
    /// <summary>
    /// Distance kept from a point 3 units above Samuel; the lantern moves only when it is farther
    /// than distance - 0.5.
    /// </summary>
    public int distance;
    public Light lightSource;
    public LineRenderer lineRenderer;

    public Transform useHandTran;
    private Color startColor;

    private GameObject interactIconGO;
    private InteractIcon interactIcon;

    private Vector3 lastLinePos;

    // Start is called before the first frame update
    void Start()
    {
        startColor = lightSource.color;
        StartCoroutine(ColorChange());

        interactIconGO = Instantiate(InkedPrefabs.inkedPrefabs.interactIconPrefab, transform.position + new Vector3(0, 1, 0), InkedPrefabs.inkedPrefabs.interactIconPrefab.transform.rotation);

        interactIcon = interactIconGO.GetComponent<InteractIcon>();
        interactIcon.parentTran = useHandTran;

        lastLinePos = lineRenderer.transform.position + 2 * Vector3.down;
    }

    // Update is called once per frame
    void Update()
    {
        if (isFollowing)
        {
            float dist = Vector3.Distance(transform.position, Samuel.samuelTran.position + 3 * Vector3.up);
            if (dist > distance)
            {
                // Speed grows with the gap: with speed 1.5, distance 3 and a gap of 5, it moves at
                // 1.5 × 2.1 = 3.15 units per second.
                transform.position = Vector3.MoveTowards(transform.position, Samuel.samuelTran.position + 3 * Vector3.up, speed * (dist - distance + 0.1f) * Time.smoothDeltaTime);
            }
            else if(dist > distance - .5f)
            {
                // Inside the half-unit band it creeps at between 0.2 and 0.7 units per second, so
                // it slows smoothly instead of stopping dead.
                transform.position = Vector3.MoveTowards(transform.position, Samuel.samuelTran.position + 3 * Vector3.up, (dist - distance + 0.7f) * Time.smoothDeltaTime);
            }


            lineRenderer.SetPosition(0, lineRenderer.transform.position);
            lineRenderer.SetPosition(1, Samuel.rightHand.transform.position);
            lastLinePos = Samuel.rightHand.transform.position;

            // angle is the unsigned yaw from world forward to the flat direction toward Samuel;
            // sign turns it negative when that direction has a negative x, giving a full yaw.
            float angle = Vector3.Angle(new Vector3(Samuel.samuelTran.position.x - transform.position.x, 0, Samuel.samuelTran.position.z - transform.position.z), Vector3.forward);
            float sign = Vector3.Angle(new Vector3(Samuel.samuelTran.position.x - transform.position.x, 0, Samuel.samuelTran.position.z - transform.position.z), Vector3.right) > 90 ? -1 : 1;

            if (dist > distance)
            {
                // A pitch of -10 × dist tilts the lantern more the farther it lags; once it is
                // close, it levels back to pitch 0 and keeps its yaw.
                transform.localRotation = Quaternion.RotateTowards(transform.localRotation, Quaternion.Euler(new Vector3(-10 * dist, sign * angle, 0)), 100 * Time.deltaTime);
            }
            else
            {
                transform.localRotation = Quaternion.RotateTowards(transform.localRotation, Quaternion.Euler(new Vector3(0, transform.localRotation.eulerAngles.y, 0)), 20 * Time.deltaTime);
            }
        }
        else {
            // The free end drifts at 1 unit per second from the last hand position, so the line
            // sags down instead of jumping.
            lastLinePos = Vector3.MoveTowards(lastLinePos, lineRenderer.transform.position + 2 * Vector3.down, Time.deltaTime);
            lineRenderer.SetPosition(0, lineRenderer.transform.position);
            lineRenderer.SetPosition(1, lastLinePos);

            transform.localRotation = Quaternion.RotateTowards(transform.localRotation, Quaternion.Euler(new Vector3(0, transform.localRotation.eulerAngles.y, 0)), 20 * Time.deltaTime);
        }

        // anyObjectPicked must be false, so a lantern already held elsewhere keeps this one from
        // being picked.
        if (!isFollowing && !anyObjectPicked)
        {
            if (Vector3.Distance(Samuel.samuelTran.position, transform.position) < 4)
            {
                interactIcon.EnableIcon(true);

                if (InkedInput.InteractButtonDown())
                {
                    isFollowing = true;
                    anyObjectPicked = true;
                    interactIcon.EnableIcon(false);
                }
            }
            else {
                interactIcon.EnableIcon(false);
            }
        }
        else if(isFollowing)
        {
            if (InkedInput.InteractButtonDown())
            {
                isFollowing = false;
                anyObjectPicked = false;
            }
        }
    }

    private void OnDestroy()
    {
        if (isFollowing) {
            anyObjectPicked = false;
        }

        Destroy(interactIconGO);
    }

    private IEnumerator ColorChange() {
        while (true)
        {
            // Only green flickers, between 200 and 220 out of 255, ten times a second; red, blue
            // and alpha keep their start values.
            lightSource.color = new Color(startColor.r, UnityEngine.Random.Range(200f / 255f, 220f / 255f), startColor.b, startColor.a);
            yield return new WaitForSeconds(0.1f);
        }
    }
}
