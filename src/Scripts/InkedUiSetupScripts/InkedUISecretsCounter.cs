/*
 * Slides in a small counter panel when a bird or a secret is collected, then hides it again. Start
 * records the panel's resting position and parks it 30% of its height above that. Each Collect
 * method enables the matching icon and label, writes the total from RememberGameState and starts
 * ShowCounter. That coroutine slides the panel down, holds it, slides it back up and disables
 * every element.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InkedUISecretsCounter : MonoBehaviour {

    public Image backgroundImage;
    public Text countText;

    public Text birdsText;
    public Text secretsText;

    public Image birdImage;
    public Image secretsImage;

    /// <summary>
    /// Set in Awake; the static Collect methods fail if they run before any instance has woken.
    /// </summary>
    private static InkedUISecretsCounter inkedUISecretsCounter;

    private Vector3 startPos;
    private RectTransform counterRectTransform;

    void Awake() {
        inkedUISecretsCounter = this;
    }

    void Start() {
        counterRectTransform = GetComponent<RectTransform>();
        startPos = counterRectTransform.anchoredPosition3D;
        // For example, a panel 100 units tall starts 30 units above its resting position.
        counterRectTransform.anchoredPosition3D = startPos + (Vector3.up * counterRectTransform.rect.height * 0.3f);
    }

    public static void CollectPenhen() {
        inkedUISecretsCounter.backgroundImage.enabled = true;
        inkedUISecretsCounter.birdImage.enabled = true;
        inkedUISecretsCounter.birdsText.enabled = true;
        inkedUISecretsCounter.countText.enabled = true;
        inkedUISecretsCounter.countText.text = RememberGameState.CollectedPenhens().ToString();
        inkedUISecretsCounter.StartCoroutine(inkedUISecretsCounter.ShowCounter());
    }
    public static void CollectSecret() {
        inkedUISecretsCounter.backgroundImage.enabled = true;
        inkedUISecretsCounter.secretsImage.enabled = true;
        inkedUISecretsCounter.secretsText.enabled = true;
        inkedUISecretsCounter.countText.enabled = true;
        inkedUISecretsCounter.countText.text = RememberGameState.CollectedSecrets().ToString();
        inkedUISecretsCounter.StartCoroutine(inkedUISecretsCounter.ShowCounter());
    }

    private IEnumerator ShowCounter() {
        // i rises by 0.5 × deltaTime each frame, so each slide takes about two seconds at any
        // frame rate; it uses scaled time, so it stalls while timeScale is 0.
        for (float i=0; i<1; i+=0.5f*Time.deltaTime) {
            counterRectTransform.anchoredPosition3D = Vector3.Lerp(startPos + (Vector3.up * counterRectTransform.rect.height * 0.3f), startPos, i);
            yield return null;
        }

        yield return new WaitForSeconds(5);

        for (float i=0; i<1; i+=0.5f*Time.deltaTime) {
            counterRectTransform.anchoredPosition3D = Vector3.Lerp (startPos, startPos + (Vector3.up * counterRectTransform.rect.height * 0.3f), i);
            yield return null;
        }

        // Bird and secret elements are both switched off, whichever of them was shown.
        inkedUISecretsCounter.backgroundImage.enabled = false;
        inkedUISecretsCounter.birdImage.enabled = false;
        inkedUISecretsCounter.birdsText.enabled = false;
        inkedUISecretsCounter.secretsImage.enabled = false;
        inkedUISecretsCounter.secretsText.enabled = false;
        inkedUISecretsCounter.countText.enabled = false;
    }
}
