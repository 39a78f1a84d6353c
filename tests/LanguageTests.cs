/*
 * Checks the game's localization against test-built scenes. Each test registers its own texts with
 * the localization manager through AddText, keyed by language index, and creates text objects
 * through Localized, which sets the text id before the object wakes. The menu test then switches
 * language through the pause menu and checks texts, fonts, text fixes and localized textures after
 * each choice. The subtitle test steps simulated time to check when a subtitle and the one after
 * it show and hide.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Inked.Tests
{
    public class LanguageTests : GameTest
    {
        private const int HelloId = 900;

        public LanguageTests()
        {
            // xUnit builds a new instance for every test, so each one starts with the system
            // language as English.
            Engine.systemLanguage = SystemLanguage.English;
        }

        // The game's texts are not in the project: a test adds its own to the shipped languages.
        private static void AddText(int id, params string[] textByLanguage)
        {
            // The array index is the language, so position 0 goes to language 0 and so on; a null
            // slot adds no text for that language.
            for (int language = 0; language < textByLanguage.Length; language++)
            {
                if (textByLanguage[language] != null)
                {
                    LocalizationManager.GetManager().AddLocalizationText(new LocalizationText { textID = id, localizedText = textByLanguage[language] }, language);
                }
            }
        }

        private static string[] Hello()
        {
            // The array has one slot per shipped language, and slots left null are skipped by
            // AddText, so Hello gives only English, Japanese and Chinese a text.
            string[] hello = new string[10];
            hello[(int)LocalizationLanguage.ENGLISH] = "Hello";
            hello[(int)LocalizationLanguage.JAPANESE] = "こんにちは";
            hello[(int)LocalizationLanguage.CHINESE] = "你好";
            return hello;
        }

        private static T Localized<T>(string name, int textId) where T : Component
        {
            // UI text needs a RectTransform, so it is created with the object.
            GameObject go = new GameObject(name, typeof(RectTransform));
            // While the object is inactive, the added components do not run Awake or OnEnable, so
            // they first run on activation, with the text id already set.
            go.SetActive(false);
            T component = go.AddComponent<T>();
            go.AddComponent<LocalizationTextObject>().textID = textId;
            go.SetActive(true);
            return component;
        }

        [Fact]
        public void ShippedLanguagesAreTheTenInOrder()
        {
            LocalizationManager manager = LocalizationManager.GetManager();
            // AddText passes an array index as the language, which is only right because entry i
            // holds language i and every text list starts empty.
            Assert.Equal(10, manager.localizationData.Length);
            for (int i = 0; i < manager.localizationData.Length; i++)
            {
                Assert.Equal((LocalizationLanguage)i, manager.localizationData[i].language);
                Assert.Empty(manager.localizationData[i].textList);
            }
        }

        // Texts show their id's text in the current language; choosing Japanese in the menu changes
        // every text, the fonts, the text fixes and the localized textures, and English brings
        // them back.
        [Fact]
        public void ChoosingALanguageInTheMenuChangesTextsFontsAndTextures()
        {
            AddText(HelloId, Hello());
            World.Level();
            InkedUI ui = Object.FindObjectOfType<InkedUI>();
            InkedUIMenu menu = World.Menu();
            InkedFonts fonts = InkedFonts.inkedFonts;
            // Fresh fonts let the checks below tell them apart by reference; the subtitle and
            // hello texts start on the default UI font.
            fonts.defUi1 = new Font();
            fonts.japUi = new Font();
            fonts.chiUi = new Font();
            Text subtitle = ui.subtitleBackground.GetComponentInChildren<Text>();
            subtitle.font = fonts.defUi1;

            Text hello = Localized<Text>("Hello", HelloId);
            hello.font = fonts.defUi1;
            hello.gameObject.AddComponent<InkedUITextFontFix>();
            hello.gameObject.AddComponent<InkedUIVerticalTextFix>();
            InkedUITextSizeFix sizeFix = hello.gameObject.AddComponent<InkedUITextSizeFix>();
            // The size fix gives font size 20 only under Japanese; under Chinese a different size
            // is expected.
            sizeFix.localizationLanguage = LocalizationLanguage.JAPANESE;
            sizeFix.altFontSize = 20;
            // No text is registered for this id, so it shows the not-found string in every
            // language.
            Text unknown = Localized<Text>("Unknown", HelloId + 1);
            SecretText secret = Localized<SecretText>("Secret", HelloId);
            GameObject sign = new GameObject("Sign");
            // Like Localized, the sign stays inactive until its textures are set, so its
            // components start with them in place.
            sign.SetActive(false);
            sign.AddComponent<MeshRenderer>();
            LocalizationTextureObject signTexture = sign.AddComponent<LocalizationTextureObject>();
            Texture english = new RenderTexture(16, 16, 0);
            Texture japanese = new RenderTexture(16, 16, 0);
            signTexture.localizedTextures = new[]
            {
                new LocalizationTextureObject.LocalizedTexture { localizationLanguage = LocalizationLanguage.ENGLISH, localizedTexture = english },
                new LocalizationTextureObject.LocalizedTexture { localizationLanguage = LocalizationLanguage.JAPANESE, localizedTexture = japanese }
            };
            sign.SetActive(true);
            Engine.Run(1f);
            InkedUI.ToggleSubtitle(false);

            Assert.Equal("Hello", hello.text);
            Assert.Equal("LocalizedTextNotFound", unknown.text);
            Assert.Equal("Hello", secret.GetLocalizedText());
            Assert.Same(english, sign.GetComponent<Renderer>().material.mainTexture);
            // Under English the text overflows sideways; under Japanese it wraps.
            Assert.Equal(HorizontalWrapMode.Overflow, hello.horizontalOverflow);

            // Pause, Settings, the language button, then Japanese
            World.Tap("Pause");
            Engine.Run(1f);
            menu.pauseGroup.transform.Find("Settings").GetComponent<Button>().Click();
            Engine.Run(1f);
            menu.languageDropdownButton.Click();
            menu.languageDropdownGroup.transform.Find("日本語").GetComponent<Button>().Click();
            Engine.Step();

            Assert.Equal("こんにちは", hello.text);
            Assert.Equal("LocalizedTextNotFound", unknown.text);
            Assert.Equal("こんにちは", secret.GetLocalizedText());
            Assert.Same(fonts.japUi, hello.font);
            Assert.Equal(20, hello.fontSize);
            Assert.Equal(HorizontalWrapMode.Wrap, hello.horizontalOverflow);
            Assert.Equal(Quaternion.identity, hello.transform.rotation);
            Assert.Same(japanese, sign.GetComponent<Renderer>().material.mainTexture);
            Assert.Same(fonts.japUi, subtitle.font);
            Assert.Equal(1.3f, subtitle.lineSpacing);
            Assert.Equal("日本語", menu.currentLanguageText.text);
            Assert.Equal(6, RememberGameSettings.gameSettings.currentLanguageIndex);

            menu.languageDropdownButton.Click();
            menu.languageDropdownGroup.transform.Find("中文").GetComponent<Button>().Click();
            Engine.Step();
            Assert.Equal("你好", hello.text);
            Assert.Same(fonts.chiUi, hello.font);
            Assert.Equal(14, hello.fontSize);
            // The sign has no texture for Chinese, so its material is left with none.
            Assert.Null(sign.GetComponent<Renderer>().material.mainTexture);

            menu.languageDropdownButton.Click();
            menu.languageDropdownGroup.transform.Find("English").GetComponent<Button>().Click();
            Engine.Step();
            Assert.Equal("Hello", hello.text);
            Assert.Same(fonts.defUi1, hello.font);
            Assert.Same(fonts.defUi1, subtitle.font);
            Assert.Equal(HorizontalWrapMode.Overflow, hello.horizontalOverflow);
            // The vertical text fix turns the text 90 degrees outside Japanese and leaves it
            // unrotated under Japanese.
            Assert.Equal(90f, hello.transform.rotation.eulerAngles.z, 3);
            Assert.Same(english, sign.GetComponent<Renderer>().material.mainTexture);
            Assert.Empty(Engine.exceptions);
        }

        // A subtitle shows its text through the HUD for its duration, then its next subtitle
        // after the delay; with subtitles turned off nothing shows.
        [Fact]
        public void SubtitleShowsForItsDurationThenTheNext()
        {
            AddText(HelloId, "Hello");
            AddText(HelloId + 1, "Goodbye");
            World.Level();
            InkedUI ui = Object.FindObjectOfType<InkedUI>();
            // Localized is reused for subtitles, so each subtitle knows its text id before it
            // first runs.
            Subtitle first = Localized<Subtitle>("First", HelloId);
            first.duration = 2f;
            first.nextSubtitleDelay = 1f;
            first.nextSubtitle = Localized<Subtitle>("Second", HelloId + 1);
            first.nextSubtitle.duration = 2f;
            // The search includes inactive children because the subtitle background may be hidden
            // when it runs.
            Text text = ui.subtitleBackground.GetComponentInChildren<Text>(true);
            Engine.Step();
            InkedUI.ToggleSubtitle(false);

            first.Show();
            // Timing, from Show: Hello shows until 2 s, nothing shows during the 1 s delay, then
            // Goodbye shows from 3 s to 5 s. The checks fall at 0.1, 2.1, 3.1 and 5.1 s, each
            // inside one of these spans.
            Engine.Run(0.1f);
            Assert.True(ui.subtitleBackground.activeSelf);
            Assert.Equal("Hello", text.text);
            Engine.Run(2f);
            Assert.False(ui.subtitleBackground.activeSelf);
            Engine.Run(1f);
            Assert.True(ui.subtitleBackground.activeSelf);
            Assert.Equal("Goodbye", text.text);
            Engine.Run(2f);
            Assert.False(ui.subtitleBackground.activeSelf);

            // With subtitles turned off in the settings, Show no longer brings up the background.
            RememberGameSettings.gameSettings.useSubtitles = false;
            first.Show();
            Engine.Run(0.5f);
            Assert.False(ui.subtitleBackground.activeSelf);
            Assert.Empty(Engine.exceptions);
        }
    }
}
