/*
 * Fires a laser in repeating on and off cycles from this object's first child. A coroutine waits
 * startDelay and then repeats: wait until isWorking is true, play a sound, raycast every frame for
 * onDuration seconds, then collapse the beam and wait offDuration. While the laser is on, the
 * LineRenderer is stretched to the hit point, the body uses the laserOn material, and a hit on
 * Samuel kills him.
 */
using System.Collections;
using UnityEngine;

public class Laser : MonoBehaviour
{
    [FMODUnity.EventRef]
    public string soundClip = "event:/Inked/Act 1/Laser/Laser working";
    [Tooltip("Determines if the laser is working at the start. Doesn't work when script is disabled.")]
    public bool isWorking = true;
    [Tooltip("How long does the game wait until the emission starts.")]
    public float startDelay;
    [Tooltip("How long does the laser emit.")]
    public float onDuration;
    [Tooltip("How long does it wait until it starts emitting again.")]
    public float offDuration;
    [Tooltip("Material that shows that the laser is on.")]
    public Material laserOn;

    private LineRenderer lineRenderer;
    private Material laserOff;

    private void Start()
    {
        // The starting material is kept as the off look and put back after each on phase.
        laserOff = GetComponent<Renderer>().material;

        lineRenderer = GetComponentInChildren<LineRenderer>();
        // Both line points at the emitter make the beam zero length until the laser fires.
        lineRenderer.SetPosition(0, transform.GetChild(0).position);
        lineRenderer.SetPosition(1, transform.GetChild(0).position);

        StartCoroutine(LaserLoop());
    }

    private IEnumerator LaserLoop()
    {
        yield return new WaitForSeconds(startDelay);

        while (true)
        {
            while (!isWorking)
            {
                yield return null;
            }

            FMODUnity.RuntimeManager.PlayOneShot(soundClip, transform.position);

            float time = 0f;
            // Clearing isWorking ends the on phase early, but the offDuration wait still runs
            // before the next check.
            while (time < onDuration && isWorking)
            {
                time += Time.deltaTime;

                Vector3 startPos = transform.GetChild(0).position;
                Vector3 dir = transform.GetChild(0).forward;

                RaycastHit rayCastInfo;
                // The ray reaches 50 units along the first child's forward axis, hits all layers
                // and ignores triggers.
                if (Physics.Raycast(startPos, dir, out rayCastInfo, 50f, Physics.AllLayers, QueryTriggerInteraction.Ignore))
                {
                    lineRenderer.SetPosition(0, transform.GetChild(0).position);
                    lineRenderer.SetPosition(1, rayCastInfo.point);

                    float distance = Vector3.Distance(transform.GetChild(0).position, rayCastInfo.point);
                    // The texture repeats once per 10 units of beam. For example, a 20-unit beam
                    // gives a scale of 2.
                    lineRenderer.material.mainTextureScale = new Vector2(0.1f * distance, 1f);

                    // Only a hit on Samuel's own collider object counts, and only while he is
                    // alive.
                    if(Samuel.isAlive && rayCastInfo.collider.gameObject.Equals(Samuel.samuel))
                    {
                        Samuel.SamDie(SamuelDeathType.Spikes);
                    }
                }
                else
                {
                    lineRenderer.SetPosition(0, transform.GetChild(0).position);
                    // When nothing is hit, a 100-unit beam is drawn. The scale of 10 matches the
                    // 0.1-per-unit rule.
                    lineRenderer.SetPosition(1, transform.GetChild(0).position + 100f * transform.GetChild(0).forward);
                    lineRenderer.material.mainTextureScale = new Vector2(10f, 1f);
                }

                GetComponent<Renderer>().material = laserOn;
                yield return null;
            }
            lineRenderer.SetPosition(0, transform.GetChild(0).position);
            lineRenderer.SetPosition(1, transform.GetChild(0).position);
            GetComponent<Renderer>().material = laserOff;
            yield return new WaitForSeconds(offDuration);
        }
    }

    /// <summary>
    /// Can toggle if the laser is working.
    /// </summary>
    /// <param name="newIsWorking">Bool of what the working state should be.</param>
    public void ToggleIsWorking(bool newIsWorking)
    {
        isWorking = newIsWorking;
    }
}
