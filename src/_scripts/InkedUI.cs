/*
 * Drives screen overlays and UI panels through static methods that all reach the one instance
 * stored in Awake, so none of them may run before it. Timed fades run as coroutines that lerp
 * alpha each frame from its current value and then set the exact target. The desert and frostland
 * setters instead show one of twelve child overlays. Brightness and contrast settings become alpha
 * on paired images. Subtitle and secret panels get their text and a font chosen by language, with
 * default fonts captured in Start so they can be restored, and a counter gates checkpoint
 * restarts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InkedUI : MonoBehaviour
{
    // Public/Private Field(s)
    static InkedUI inkedUI;

    /// <summary>
    /// Holds the subtitle Text as a child; ToggleSubtitle shows it only while the subtitle setting
    /// is on.
    /// </summary>
    public GameObject subtitleBackground;
    /// <summary>
    /// The first child's children at indexes 0, 1 and 3 are the Text fields for the two titles and
    /// the body; index 2 is never touched here.
    /// </summary>
    public GameObject secretBackground;
    GameObject savingIcon;

    /// <summary>
    /// Count of outstanding requests that block a checkpoint restart; a restart is allowed only at
    /// zero.
    /// </summary>
    int canRestartCheckpointCount;

    /// <summary>
    /// Captured in Start so OnLanguageChange can return to them for any language other than indexes
    /// 6 and 7.
    /// </summary>
    Font defaultSubtitleFont;
    Font defaultSecretFont1;
    Font defaultSecretFont2;
    Font defaultSecretFont3;

    /// <summary>
    /// Tells FadeCanvasGroup what to do with the first button when it enables a group.
    /// </summary>
    public enum FirstSelectableAction { SELECT, DESELECT, NONE }

    // Unity Event Method(s)
    void Awake()
    {
        // A later instance's Awake replaces the stored one, and every static method then works on
        // that one.
        inkedUI = this;
    }

    void Start()
    {
        // GameObject.Find returns only active objects, so the icon must be active in the scene
        // when Start runs.
        savingIcon = GameObject.Find("savingIcon");
        savingIcon.SetActive(false);
        // Defaults are read before OnLanguageChange swaps any font; that method returns early
        // while defaultSubtitleFont is null, so a language change before Start does nothing.
        defaultSubtitleFont = inkedUI.subtitleBackground.GetComponentInChildren<Text>().font;
        defaultSecretFont1 = inkedUI.secretBackground.transform.GetChild(0).GetChild(0).GetComponent<Text>().font;
        defaultSecretFont2 = inkedUI.secretBackground.transform.GetChild(0).GetChild(1).GetComponent<Text>().font;
        defaultSecretFont3 = inkedUI.secretBackground.transform.GetChild(0).GetChild(3).GetComponent<Text>().font;
        OnLanguageChange();
    }

    // Object Method(s)

    static public void ToggleSavingIcon(bool isOn)
    {
        inkedUI.savingIcon.SetActive(isOn);
    }

    /// <summary>
    /// Fades in over 0.1 s and out over 2 s. Each call starts a new coroutine without stopping
    /// earlier ones on the same image, so overlapping fades both write alpha until each ends.
    /// </summary>
    static public void ToggleSamHurt(bool isHurt)
    {
        if (isHurt)
            inkedUI.StartCoroutine(inkedUI.ImageFade("SamHurt", 1.0f, 0.1f));
        else
            inkedUI.StartCoroutine(inkedUI.ImageFade("SamHurt", 0.0f, 2.0f));
    }

    static public void ToggleSamHurtSwamp(bool isHurt)
    {
        if (isHurt)
            inkedUI.StartCoroutine(inkedUI.ImageFade("SamHurtSwamp", 1.0f, 0.1f));
        else
            inkedUI.StartCoroutine(inkedUI.ImageFade("SamHurtSwamp", 0.0f, 2.0f));
    }

    static public void ToggleSamHurtDesert(bool isHurt)
    {
        if (isHurt)
            inkedUI.StartCoroutine(inkedUI.ImageFade("SamHurtDesert", 1.0f, 0.1f));
        else
            inkedUI.StartCoroutine(inkedUI.ImageFade("SamHurtDesert", 0.0f, 2.0f));
    }

    static public void ToggleSamHurtFrostland(bool isHurt)
    {
        if (isHurt)
            inkedUI.StartCoroutine(inkedUI.ImageFade("SamHurtFrostland", 1.0f, 0.1f));
        else
            inkedUI.StartCoroutine(inkedUI.ImageFade("SamHurtFrostland", 0.0f, 2.0f));
    }

    static public void ToggleCutsceneFade(bool isFadeVisible)
    {
        if (isFadeVisible)
            inkedUI.StartCoroutine(inkedUI.ImageFade("CutsceneFade", 1.0f, 0.5f));
        else
            inkedUI.StartCoroutine(inkedUI.ImageFade("CutsceneFade", 0.0f, 0.5f));
    }

    /// <summary>
    /// Starts from the image's current alpha, so an interrupted fade continues from where it is.
    /// Example: start 0.2, target 1, duration 0.1; at t = 0.05 alpha is 0.6. With a duration of
    /// zero the loop never runs and only the final assignment applies.
    /// </summary>
    IEnumerator ImageFade(string imageName, float finalAlpha, float duration)
    {
        Image image = GameObject.Find(imageName).GetComponent<Image>();
        Color c = image.color;

        float startAlpha = c.a;

        for(float t = 0.0f; t < duration; t += Time.deltaTime)
        {
            c.a = Mathf.Lerp(startAlpha, finalAlpha, t/duration);
            image.color = c;
            
            yield return null;
        }

        // Frames rarely land exactly on duration, so the target is set after the loop.
        c.a = finalAlpha;
        image.color = c;
    }

    /// <summary>
    /// Maps a level to one child overlay. Example: 0.5 gives floor(6.5) = 6 and shows child 5; 1.0
    /// gives 13, clamped to 12, and shows child 11; below 1/13 it gives 0 and all stay hidden.
    /// Needs at least twelve children.
    /// </summary>
    static public void SetSamHurtDesert(float finalAlpha)
    {
        GameObject samHurtDesert = GameObject.Find("SamHurtDesert");

        // 0... +13 for # of overlays + gameplay
        int visibleOverlay = Mathf.FloorToInt(13.0f * finalAlpha);

        visibleOverlay = Mathf.Clamp(visibleOverlay, 0, 12);

        // Hiding all twelve first leaves at most one overlay visible.
        for (int i = 0; i < 12; ++i)
        {
            samHurtDesert.transform.GetChild(i).gameObject.SetActive(false);
        }

        if(visibleOverlay > 0)
            samHurtDesert.transform.GetChild(visibleOverlay - 1).gameObject.SetActive(true);
    }

    /// <summary>
    /// Same mapping as SetSamHurtDesert, applied to the frostland overlays.
    /// </summary>
    static public void SetSamHurtFrostland(float finalAlpha)
    {
        GameObject samHurtFrostland = GameObject.Find("SamHurtFrostland");

        // 0... +13 for # of overlays + gameplay
        int visibleOverlay = Mathf.FloorToInt(13.0f * finalAlpha);

        visibleOverlay = Mathf.Clamp(visibleOverlay, 0, 12);

        for (int i = 0; i < 12; ++i)
        {
            samHurtFrostland.transform.GetChild(i).gameObject.SetActive(false);
        }

        if (visibleOverlay > 0)
            samHurtFrostland.transform.GetChild(visibleOverlay - 1).gameObject.SetActive(true);
    }

    static public void ToggleWhiteFade(bool isFadeVisible)
    {
        if(isFadeVisible)
            inkedUI.StartCoroutine(inkedUI.WhiteFadeIE(1.0f, 0.5f));
        else
            inkedUI.StartCoroutine(inkedUI.WhiteFadeIE(0.0f, 0.5f));
    }

    /// <summary>
    /// Same lerp as ImageFade, but on the alpha of the material of the object named "white fade".
    /// </summary>
    IEnumerator WhiteFadeIE(float finalAlpha, float duration)
    {
        Material myMaterial = GameObject.Find("white fade").GetComponent<Renderer>().material;
        Color c = myMaterial.color;

        float startAlpha = c.a;

        for (float t = 0.0f; t < duration; t += Time.deltaTime)
        {
            c.a = Mathf.Lerp(startAlpha, finalAlpha, t / duration);
            myMaterial.color = c;

            yield return null;
        }

        c.a = finalAlpha;
        myMaterial.color = c;
    }

    /// <summary>
    /// 0.5 is neutral. Above it the white overlay gets alpha brightness − 0.5 (0.8 gives 0.3);
    /// below it the black overlay gets 0.5 − brightness (0.2 gives 0.3). The other overlay is
    /// always zero.
    /// </summary>
    static public void UpdateBrightness()
    {
        float currentBrightness = RememberGameSettings.gameSettings.brightness;

        Color whiteColor = Color.white;
        whiteColor.a = 0f;

        Color blackColor = Color.black;
        blackColor.a = 0f;

        if(currentBrightness > 0.5f)
        {
            whiteColor.a = currentBrightness - 0.5f;
            blackColor.a = 0.0f;
        }
        else if(currentBrightness < 0.5f)
        {
            whiteColor.a = 0.0f;
            blackColor.a = 0.5f - currentBrightness;
        }
        else
        {
            whiteColor.a = 0f;
            blackColor.a = 0f;
        }

        GameObject.Find("BrightnessWhite").GetComponent<Image>().color = whiteColor;
        GameObject.Find("BrightnessBlack").GetComponent<Image>().color = blackColor;
    }

    /// <summary>
    /// Same split around 0.5 as UpdateBrightness, but both images are white and only their alphas
    /// differ.
    /// </summary>
    static public void UpdateContrast()
    {
        float currentContrast = RememberGameSettings.gameSettings.contrast;

        Color highColor = Color.white;
        highColor.a = 0f;

        Color lowColor = Color.white;
        lowColor.a = 0f;

        if (currentContrast > 0.5f)
        {
            highColor.a = currentContrast - 0.5f;
            lowColor.a = 0.0f;
        }
        else if (currentContrast < 0.5f)
        {
            highColor.a = 0.0f;
            lowColor.a = 0.5f - currentContrast;
        }
        else
        {
            highColor.a = 0f;
            lowColor.a = 0f;
        }

        GameObject.Find("ContrastHigh").GetComponent<Image>().color = highColor;
        GameObject.Find("ContrastLow").GetComponent<Image>().color = lowColor;
    }

    static public void ToggleSubtitle(bool isOn)
    {
        // With subtitles off in settings the panel is hidden whatever isOn says.
        if (RememberGameSettings.gameSettings.useSubtitles == true)
            inkedUI.subtitleBackground.SetActive(isOn);
        else
            inkedUI.subtitleBackground.SetActive(false);
    }

    static public void SetSubtitleText(string newSubtitle)
    {
        // Passing true includes inactive children, so text can be set while the panel is hidden.
        inkedUI.subtitleBackground.GetComponentInChildren<Text>(true).text = newSubtitle;
    }

    static public void ToggleSecret(bool isOn)
    {
        inkedUI.secretBackground.SetActive(isOn);
    }

    static public void SetSecretText(string title1, string title2, string secretText)
    {
        inkedUI.secretBackground.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = title1;
        inkedUI.secretBackground.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = title2;

        inkedUI.secretBackground.transform.GetChild(0).GetChild(3).GetComponent<Text>().text = secretText;
    }

    static public void OnLanguageChange()
    {
        if (inkedUI.defaultSubtitleFont == null)
            return;

        // Index 6 gets japUi with line spacing 1.3, index 7 gets chiUi with 0.7, and every other
        // index gets the captured defaults with 0.7.
        if (LocalizationManager.GetManager().currentLanguageIndex == 6)
        {
            inkedUI.subtitleBackground.GetComponentInChildren<Text>(true).font = InkedFonts.inkedFonts.japUi;
            inkedUI.secretBackground.transform.GetChild(0).GetChild(0).GetComponent<Text>().font = InkedFonts.inkedFonts.japUi;
            inkedUI.secretBackground.transform.GetChild(0).GetChild(1).GetComponent<Text>().font = InkedFonts.inkedFonts.japUi;
            inkedUI.secretBackground.transform.GetChild(0).GetChild(3).GetComponent<Text>().font = InkedFonts.inkedFonts.japUi;

            inkedUI.subtitleBackground.GetComponentInChildren<Text>(true).lineSpacing = 1.3f;
            inkedUI.secretBackground.transform.GetChild(0).GetChild(0).GetComponent<Text>().lineSpacing = 1.3f;
            inkedUI.secretBackground.transform.GetChild(0).GetChild(1).GetComponent<Text>().lineSpacing = 1.3f;
            inkedUI.secretBackground.transform.GetChild(0).GetChild(3).GetComponent<Text>().lineSpacing = 1.3f;
        }
        else if(LocalizationManager.GetManager().currentLanguageIndex == 7)
        {
            inkedUI.subtitleBackground.GetComponentInChildren<Text>(true).font = InkedFonts.inkedFonts.chiUi;
            inkedUI.secretBackground.transform.GetChild(0).GetChild(0).GetComponent<Text>().font = InkedFonts.inkedFonts.chiUi;
            inkedUI.secretBackground.transform.GetChild(0).GetChild(1).GetComponent<Text>().font = InkedFonts.inkedFonts.chiUi;
            inkedUI.secretBackground.transform.GetChild(0).GetChild(3).GetComponent<Text>().font = InkedFonts.inkedFonts.chiUi;

            inkedUI.subtitleBackground.GetComponentInChildren<Text>(true).lineSpacing = 0.7f;
            inkedUI.secretBackground.transform.GetChild(0).GetChild(0).GetComponent<Text>().lineSpacing = 0.7f;
            inkedUI.secretBackground.transform.GetChild(0).GetChild(1).GetComponent<Text>().lineSpacing = 0.7f;
            inkedUI.secretBackground.transform.GetChild(0).GetChild(3).GetComponent<Text>().lineSpacing = 0.7f;
        }
        else
        {
            inkedUI.subtitleBackground.GetComponentInChildren<Text>(true).font = inkedUI.defaultSubtitleFont;
            inkedUI.secretBackground.transform.GetChild(0).GetChild(0).GetComponent<Text>().font = inkedUI.defaultSecretFont1;
            inkedUI.secretBackground.transform.GetChild(0).GetChild(1).GetComponent<Text>().font = inkedUI.defaultSecretFont2;
            inkedUI.secretBackground.transform.GetChild(0).GetChild(3).GetComponent<Text>().font = inkedUI.defaultSecretFont3;

            inkedUI.subtitleBackground.GetComponentInChildren<Text>(true).lineSpacing = 0.7f;
            inkedUI.secretBackground.transform.GetChild(0).GetChild(0).GetComponent<Text>().lineSpacing = 0.7f;
            inkedUI.secretBackground.transform.GetChild(0).GetChild(1).GetComponent<Text>().lineSpacing = 0.7f;
            inkedUI.secretBackground.transform.GetChild(0).GetChild(3).GetComponent<Text>().lineSpacing = 0.7f;
        }
    }

    /// <summary>
    /// Each false call adds a block and each true call removes one without going below zero, so two
    /// false calls need two true calls before a restart is allowed again.
    /// </summary>
    static public void SetCanRestartCheckpoint(bool newValue)
    {
        if(newValue)
        {
            if (inkedUI.canRestartCheckpointCount > 0)
                inkedUI.canRestartCheckpointCount--;
        }
        else
        {
            inkedUI.canRestartCheckpointCount++;
        }
    }

    static public bool CanRestartCheckpoint()
    {
        return inkedUI.canRestartCheckpointCount == 0;
    }

    /// <summary>
    /// Static coroutine, so the caller must start it on some MonoBehaviour. The delay and the fade
    /// use unscaled time, so it still runs when Time.timeScale is zero. Enabling turns input on
    /// before the fade; disabling keeps it on until the fade ends.
    /// </summary>
    static public IEnumerator FadeCanvasGroup(CanvasGroup canvasGroup, float duration, bool newInteractable, float finalAlpha, float delay, FirstSelectableAction firstSelectableAction = FirstSelectableAction.DESELECT)
    {
        yield return new WaitForSecondsRealtime(delay);

        if(newInteractable)
        {
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;

            Button[] buttons = canvasGroup.GetComponentsInChildren<Button>();

            // Starts at 1 so every button but the first is deselected, along with its
            // UIButtonHover; the first is handled by firstSelectableAction.
            for (int i = 1; i < buttons.Length; ++i)
            {
                buttons[i].OnDeselect(null);
                if (buttons[i].GetComponent<UIButtonHover>())
                    buttons[i].GetComponent<UIButtonHover>().OnDeselect(null);
            }

            if (buttons.Length > 0)
            {
                if(firstSelectableAction == FirstSelectableAction.SELECT)
                {
                    buttons[0].Select();
                    if (buttons[0].GetComponent<UIButtonHover>())
                        buttons[0].GetComponent<UIButtonHover>().OnSelect(null);
                }
                else if(firstSelectableAction == FirstSelectableAction.DESELECT)
                {
                    buttons[0].OnDeselect(null);
                    if (buttons[0].GetComponent<UIButtonHover>())
                        buttons[0].GetComponent<UIButtonHover>().OnDeselect(null);
                }    
            }
        }

        float startAlpha = canvasGroup.alpha;

        // t advances by the fraction of duration elapsed: with duration 0.5 and 0.1 s frames the
        // fade takes five frames. The loop can stop short of 1, so alpha is set afterwards.
        for (float t = 0.0f; t < 1.0f; t += Time.unscaledDeltaTime/duration)
        {
            canvasGroup.alpha = Mathf.Lerp(startAlpha, finalAlpha, t);
            yield return null;
        }

        canvasGroup.alpha = finalAlpha;

        if(!newInteractable)
        {
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }
    }
}
