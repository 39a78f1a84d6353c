/*
 * Turns a pipe when it is blown on and fades its audio by the player's distance. Start runs an
 * endless volume loop. The first OnBlow starts TurnPipe, which runs three steps in order: it
 * rotates the pipe to 90 degrees on Y, lowers waterHalfpipe1 to local y -0.23, then narrows
 * waterHalfpipe2 to x 0.075. Only then does IsTurned report true.
 */
using System.Collections;
using UnityEngine;

public class HalfPipe : MonoBehaviour, IBlowable
{
    private bool isTurned;
    private bool isTurning;
    public Transform waterHalfpipe1;
    public Transform waterHalfpipe2;
    private Vector3 startRot = new Vector3(0, 0, 0);
    private Vector3 finishRot = new Vector3(0, 90, 0);

    public void Start()
    {
        StartCoroutine(UpdateVolume());
    }

    IEnumerator UpdateVolume()
    {
        while (true)
        {
            // Volume falls linearly with distance from Samuel: 1 at 0 units, 0.5 at 5 units, and
            // clamped to 0 from 10 units on. It updates ten times a second.
            float vol = 1 - Vector3.Distance(Samuel.samuelTran.position, transform.position) / 10f;
            if (vol < 0)
            {
                vol = 0;
            }
            GetComponent<AudioSource>().volume = vol;

            yield return new WaitForSeconds(0.1f);
        }

    }

    public bool IsTurned()
    {
        return isTurned;
    }

    public void OnBlow(Vector3 blowerPos, int blowerRot)
    {
        // isTurning is never reset, so the pipe turns only once.
        if(!isTurning)
        {
            isTurning = true;
            StartCoroutine(TurnPipe());            
        }
    }

    IEnumerator TurnPipe()
    {
        GetComponent<AudioSource>().Play();
        float t = 0;
        while (t <= 1)
        {
            // This writes absolute local angles, so any rotation set in the scene is replaced. At
            // 0.3 per second the turn takes about 3.3 seconds, and the water drop after it takes
            // the same.
            gameObject.transform.localEulerAngles = Vector3.Lerp(startRot, finishRot, t);

            t += 0.3f* Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }

        Vector3 startPos = waterHalfpipe1.localPosition;
        Vector3 endPos = new Vector3(waterHalfpipe1.localPosition.x, -0.23f, waterHalfpipe1.localPosition.z);
        t = 0;
        while (t <= 1)
        {
            waterHalfpipe1.localPosition = Vector3.Lerp(startPos, endPos, t);

            t += 0.3f * Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }

        Vector3 startScale = waterHalfpipe2.localScale;
        // Only the x scale changes, over about 1 second.
        Vector3 endScale = new Vector3(0.075f, waterHalfpipe2.localScale.y, waterHalfpipe2.localScale.z);
        t = 0;
        while (t <= 1)
        {
            waterHalfpipe2.localScale = Vector3.Lerp(startScale, endScale, t);

            t += Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }

        isTurned = true;
    }
}
