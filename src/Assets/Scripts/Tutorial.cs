/*
 * Slides a tutorial panel and its background down into view from 300 units above, and back up and
 * out, each over about one second of frame time. Show and Hide only start these coroutines. The
 * static isActive flag is set as showing starts and cleared only once hiding has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    public GameObject background;
    public static bool isActive;
    Vector3 startBackgroundPos;

    // Start is called before the first frame update
    void Start()
    {
        startBackgroundPos = background.transform.position;
        // A background at the origin gets the fixed resting position (790, 0, 0) instead.
        if(startBackgroundPos.Equals(Vector3.zero))
        {
            startBackgroundPos = new Vector3(790, 0, 0);
        }
    }

    public void Show()
    {
        StartCoroutine(ShowTutorial());
    }

    public void Hide()
    {
        StartCoroutine(HideTutorial());
    }

    IEnumerator ShowTutorial()
    {
        isActive = true;
        // The panel is raised first so the loop below lerps it back down to where it started.
        transform.position += Vector3.up * 300;
        background.transform.position = startBackgroundPos + Vector3.up * 300;
        gameObject.transform.GetChild(0).gameObject.SetActive(true);
        background.SetActive(true);
        float i = 0;
        Vector3 startPos = transform.position;
        while (i < 1)
        {
            i += Time.deltaTime;
            // Time.deltaTime is zero when the game is paused, so a fixed 0.02 step per frame still
            // ends the loop, after 50 frames.
            if(Time.deltaTime == 0)
            {
                i += 0.02f;
            }
            // On the last frame i may pass 1, but Vector3.Lerp clamps it, so the panel stops
            // exactly at its target.
            transform.position = Vector3.Lerp(startPos, startPos + Vector3.down * 300, i);
            background.transform.position = Vector3.Lerp(startBackgroundPos + Vector3.up * 300, startBackgroundPos, i);
            yield return null;
        }
        
    }

    IEnumerator HideTutorial()
    {
        float i = 0;
        Vector3 startPos = transform.position;
        while (i < 1)
        {
            i += Time.deltaTime;
            if (Time.deltaTime == 0)
            {
                i += 0.02f;
            }
            transform.position = Vector3.Lerp(startPos, startPos + Vector3.up * 300, i);
            background.transform.position = Vector3.Lerp(startBackgroundPos, startBackgroundPos + Vector3.up * 300, i);
            yield return null;
        }

        gameObject.transform.GetChild(0).gameObject.SetActive(false);
        background.SetActive(false);
        // Lowering the hidden panel by 300 puts it back at its pre-Show position, ready for the
        // next Show.
        transform.position += Vector3.down * 300;
        background.transform.position = startBackgroundPos;
        isActive = false;
    }
}
