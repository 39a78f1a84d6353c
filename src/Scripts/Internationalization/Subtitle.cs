/*
 * Shows a localized string on the shared subtitle UI for duration seconds. If a next Subtitle is
 * set, it is started after nextSubtitleDelay, so subtitles can be chained.
 */
using UnityEngine;
using System.Collections;

public class Subtitle : MonoBehaviour
{
    public float duration = 5.0f;
    string localizedText;
    public float nextSubtitleDelay;
    public Subtitle nextSubtitle;

    public void SetLocalizedText(string newLocalizedText)
    {
        localizedText = newLocalizedText;
    }
    
    public void Show()
    {
        StartCoroutine(ShowSubtitle());
    }

    /// <summary>
    /// Stops this subtitle's pending show or chain step, hides the UI, and then hides every
    /// subtitle further down the chain.
    /// </summary>
    public void Hide()
    {
        StopAllCoroutines();
        InkedUI.ToggleSubtitle(false);
        if (nextSubtitle != null)
        {
            nextSubtitle.Hide();
        }
    }

    IEnumerator ShowSubtitle()
    {
        yield return null;
        InkedUI.SetSubtitleText(localizedText);
        InkedUI.ToggleSubtitle(true);
        // With the default duration, the text stays up for 5 seconds before it is hidden.
        yield return new WaitForSeconds(duration);
        InkedUI.ToggleSubtitle(false);
        if (nextSubtitle != null)
        {
            yield return new WaitForSeconds(nextSubtitleDelay);
            nextSubtitle.Show();
        }
    }
}
