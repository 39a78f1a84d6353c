/*
 * Each frame, sets the attached Text to altFontSize while the current language equals
 * localizationLanguage, and back to the size captured at Start for any other language.
 */
using UnityEngine;
using UnityEngine.UI;

public class InkedUITextSizeFix : MonoBehaviour {
	public LocalizationLanguage localizationLanguage;
	public int altFontSize;
	private Text uiText;
	private int startFontSize;

	void Start () {
		uiText = this.GetComponent<Text>();
		startFontSize = uiText.fontSize;
	}
	
	void Update () {
		int localizationIndex = LocalizationManager.GetManager().currentLanguageIndex;
		if (localizationIndex == (int)localizationLanguage) {
			uiText.fontSize = altFontSize;
		} else {
			uiText.fontSize = startFontSize;
		}
	}
}
