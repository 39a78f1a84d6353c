/*
 * A hub portal that moves the player to exitTransform once and then shows the inactive material. A
 * yellow portal also flips the scene lighting each time it is used or closed. If loweringPortal is
 * set, the portal also loads its saved state at start and lowers that transform after a teleport.
 * IsDone reports whether the portal has been used.
 */
using System.Collections;
using UnityEngine;

public class HubPortal : MonoBehaviour
{
    public bool isYellow;
    public bool isRed;
    public bool isGreen;
    public Transform exitTransform;
    public Material inactive;
    public Transform loweringPortal;

    private bool isDone;

    void Start()
    {
        // Saved progress is read only when loweringPortal is set. A nonzero yellowC, redC or
        // greenC for a matching colour marks the portal used from the start.
        if(loweringPortal != null)
        {
            if(isYellow && PlayerPrefs.GetInt("yellowC", 0) > 0)
            {
                isDone = true;
                GetComponent<MeshRenderer>().material = inactive;
            }

            if (isRed && PlayerPrefs.GetInt("redC", 0) > 0)
            {
                isDone = true;
                GetComponent<MeshRenderer>().material = inactive;
            }

            if (isGreen && PlayerPrefs.GetInt("greenC", 0) > 0)
            {
                isDone = true;
                GetComponent<MeshRenderer>().material = inactive;
            }
        }
    }

    private void OnTriggerEnter(Collider collision)
    {
        if(!isDone && collision.gameObject.tag.Equals("Player"))
        {
            isDone = true;
            GetComponent<MeshRenderer>().material = inactive;
            // The player is moved at once, and camera follow is paused for 0.1 seconds around the
            // jump.
            collision.gameObject.transform.position = exitTransform.position;

            StartCoroutine(DelayTeleport());

        }

    }

    IEnumerator DelayTeleport()
    {
        CameraFollow.cameraFollow.ToggleFollow(false);
        yield return new WaitForSeconds(0.1f);
        CameraFollow.cameraFollow.ToggleFollow(true);

        if (loweringPortal != null)
        {
            Vector3 endPos = loweringPortal.position;
            // The transform is raised 3 units and then lowered back to its scene position at 0.3
            // per second, taking about 3.3 seconds. t grows before the lerp, so the first step
            // already starts slightly below the top.
            Vector3 startPos = endPos + Vector3.up*3f;
            float t = 0;

            while(t<=1)
            {
                t += 0.3f * Time.deltaTime;
                loweringPortal.position = Vector3.Lerp(startPos, endPos, t);
                yield return new WaitForFixedUpdate();
            }
        }

        if(isYellow)
        {
            // Ambient above 0 becomes 0 with SetLight(0); otherwise it becomes 1.25 with
            // SetLight(1). Each use therefore toggles the lighting.
            if (RenderSettings.ambientIntensity > 0)
            {
                RenderSettings.ambientIntensity = 0;
                RealWorldLight.realWorldLight.SetLight(0);

            }
            else
            {
                RenderSettings.ambientIntensity = 1.25f;
                RealWorldLight.realWorldLight.SetLight(1);
            }
        }

    }

    public bool IsDone()
    {
        return isDone;
    }

    /// <summary>
    /// Does not check isDone, so for a yellow portal each call flips the lighting again. It neither
    /// teleports nor lowers anything.
    /// </summary>
    public void ClosePortal()
    {
        isDone = true;
        GetComponent<MeshRenderer>().material = inactive;

        if (isYellow)
        {
            if (RenderSettings.ambientIntensity > 0)
            {
                RenderSettings.ambientIntensity = 0;
                RealWorldLight.realWorldLight.SetLight(0);
            }
            else
            {
                RenderSettings.ambientIntensity = 1.25f;
                RealWorldLight.realWorldLight.SetLight(1);
            }
        }
    }
}
