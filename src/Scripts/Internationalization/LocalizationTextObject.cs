/*
 * Puts a localized string, looked up by textID, into whichever TextMesh, UI Text, Subtitle or
 * SecretText components sit on the same object, and swaps fonts to suit the current language.
 * Start records the object's original font and line spacing once. Each run then chooses a font
 * from the language index and sends the looked-up string to every supported component it finds.
 * OnEnable repeats Start only after the first Start has run, so re-enabling the object refreshes
 * its text and font for whatever language is selected at that moment.
 */
using UnityEngine;

public class LocalizationTextObject : MonoBehaviour
{
    public int textID = -1;
    public LocalizationTextType textType;
    Font defaultFont;
    /// <summary>
    /// A value of -1 means the spacing has not been captured yet. Once captured it is never
    /// overwritten, so later runs can restore the original spacing.
    /// </summary>
    float defaultLineSpacing = -1;
    private bool setupDone;

    void OnEnable()
    {
        // Skips the enable that comes before the first Start, because Unity calls Start on its own
        // afterwards.
        if (!setupDone)
        {
            return;
        }
        Start();
    }

    // Use this for initialization
    public void Start()
    {
        setupDone = true;
        // The font is captured only once, so after a swap the original font remains the reference
        // for choosing replacements and for restoring.
        if (defaultFont == null)
        {
            defaultFont = GetCurrentFont();
        }

        if(defaultLineSpacing == -1 && GetComponent<TextMesh>() != null)
        {
            defaultLineSpacing = GetComponent<TextMesh>().lineSpacing;
        }
        if (defaultLineSpacing == -1 && GetComponent<UnityEngine.UI.Text>() != null)
        {
            defaultLineSpacing = GetComponent<UnityEngine.UI.Text>().lineSpacing;
        }

        // The font is chosen before the text is set. OnLanguageChange returns early when there is
        // no original font or no text component to compare.
        OnLanguageChange();
        string localizedString = LocalizationManager.GetManager().GetLocalizedString(textID);
        TextMesh textMesh = GetComponent<TextMesh>();
        if(textMesh != null)
        {
            textMesh.text = localizedString;
        }

        UnityEngine.UI.Text uiText = GetComponent<UnityEngine.UI.Text>();
        if (uiText != null)
        {
            uiText.text = localizedString;
        }

        Subtitle sub = GetComponent<Subtitle>();
        if (sub != null)
        {
            sub.SetLocalizedText(localizedString);
        }

        SecretText secret = GetComponent<SecretText>();
        if (secret != null)
        {
            secret.SetLocalizedText(localizedString);
        }
    }

    void OnLanguageChange()
    {
        if (defaultFont == null)
        {
            return;
        }

        Font currFont = GetCurrentFont();
        if (currFont == null)
        {
            return;
        }

        // Indexes 6 and 7 map each original font to its jap* or chi* counterpart with line spacing
        // 1.0. defCreator1 and defCreator2 share one replacement, and any font that matches none
        // of them falls back to the Ui variant.
        if (LocalizationManager.GetManager().currentLanguageIndex == 6)
        {
            if (defaultFont == InkedFonts.inkedFonts.defAdam)
            {
                SetFont(InkedFonts.inkedFonts.japAdam, 1.0f);
            }
            else if (defaultFont == InkedFonts.inkedFonts.defCreator1 || defaultFont == InkedFonts.inkedFonts.defCreator2)
            {
                SetFont(InkedFonts.inkedFonts.japCreator, 1.0f);
            }
            else if (defaultFont == InkedFonts.inkedFonts.defDemon)
            {
                SetFont(InkedFonts.inkedFonts.japDemon, 1.0f);
            }
            else
            {
                SetFont(InkedFonts.inkedFonts.japUi, 1.0f);
            }
        }
        else if (LocalizationManager.GetManager().currentLanguageIndex == 7)
        {
            if (defaultFont == InkedFonts.inkedFonts.defAdam)
            {
                SetFont(InkedFonts.inkedFonts.chiAdam, 1.0f);
            }
            else if (defaultFont == InkedFonts.inkedFonts.defCreator1 || defaultFont == InkedFonts.inkedFonts.defCreator2)
            {
                SetFont(InkedFonts.inkedFonts.chiCreator, 1.0f);
            }
            else if (defaultFont == InkedFonts.inkedFonts.defDemon)
            {
                SetFont(InkedFonts.inkedFonts.chiDemon, 1.0f);
            }
            else
            {
                SetFont(InkedFonts.inkedFonts.chiUi, 1.0f);
            }
        }
        else
        {
            // Any other index restores the captured font and spacing.
            SetFont(defaultFont, defaultLineSpacing);
        }
    }

    void SetFont(Font newFont, float newSpacing)
    {
        TextMesh textMesh = GetComponent<TextMesh>();
        if (textMesh != null)
        {
            textMesh.font = newFont;
            // A TextMesh draws through its Renderer's material, so the texture has to follow the
            // new font's atlas; otherwise glyphs would be sampled from the old font's texture.
            GetComponent<Renderer>().material.mainTexture = newFont.material.mainTexture;
            textMesh.lineSpacing = newSpacing;
        }

        UnityEngine.UI.Text uiText = GetComponent<UnityEngine.UI.Text>();
        if (uiText != null)
        {
            uiText.font = newFont;
            uiText.lineSpacing = newSpacing;
        }
    }

    /// <summary>
    /// TextMesh takes priority when both components exist; the result is null when neither is
    /// present.
    /// </summary>
    Font GetCurrentFont()
    {
        TextMesh textMesh = GetComponent<TextMesh>();
        if (textMesh != null)
        {
            return textMesh.font;
        }

        UnityEngine.UI.Text uiText = GetComponent<UnityEngine.UI.Text>();
        if (uiText != null)
        {
            return uiText.font;
        }
        return null;
    }
}
