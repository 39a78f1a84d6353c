/*
 * For Japanese or Chinese, the attached Text wraps horizontally and its RectTransform has no
 * rotation. For every other language, the text overflows unwrapped and is turned 90 degrees about
 * Z. This is reapplied every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class InkedUIVerticalTextFix : MonoBehaviour {

	private Text uiText;
	private RectTransform uiRectTransform;

    void Start()
    {
		uiText = this.GetComponent<Text>();
		uiRectTransform = this.GetComponent<RectTransform>();
	}
	
	void Update () {
		int localizationIndex = LocalizationManager.GetManager().currentLanguageIndex;
		if (localizationIndex == (int)LocalizationLanguage.JAPANESE || localizationIndex == (int)LocalizationLanguage.CHINESE) {
			uiText.horizontalOverflow = HorizontalWrapMode.Wrap;
			// Sets world-space rotation, so any rotation of a parent is overridden rather than
			// added to.
			uiRectTransform.rotation = Quaternion.Euler(0, 0, 0);
		} else {
			uiText.horizontalOverflow = HorizontalWrapMode.Overflow;
			uiRectTransform.rotation = Quaternion.Euler(0, 0, 90);
		}
	}
}
