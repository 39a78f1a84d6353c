/// <summary>
/// The game's languages, in the order of the language index (GameSettings.currentLanguageIndex).
/// </summary>
public enum LocalizationLanguage
{
    ENGLISH,
    SPANISH,
    FRENCH,
    GERMAN,
    ITALIAN,
    PORTUGUESE,
    JAPANESE,
    CHINESE,
    POLISH,
    RUSSIAN
}
