/*
 * Each frame, gives the attached Text the Japanese or Chinese UI font from InkedFonts while that
 * language is current, and otherwise the font it had at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class InkedUITextFontFix : MonoBehaviour {

	private Text uiText;
	private Font defaultFont;

	void Start () {
		uiText = this.GetComponent<Text>();
		// Captured before any swap, so this is the font that is restored when the language changes
		// back.
		defaultFont = uiText.font;
	}
	
	void Update () {
		int localizationIndex = LocalizationManager.GetManager().currentLanguageIndex;
		if (localizationIndex == (int)LocalizationLanguage.JAPANESE) {
			uiText.font = InkedFonts.inkedFonts.japUi;
		} else if (localizationIndex == (int)LocalizationLanguage.CHINESE) {
			uiText.font = InkedFonts.inkedFonts.chiUi;
		} else {
			uiText.font = defaultFont;
		}
	}
}
