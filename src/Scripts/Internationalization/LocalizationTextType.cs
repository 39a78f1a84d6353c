/// <summary>
/// The kind of a localized text; Unknown when no language holds the text.
/// </summary>
public enum LocalizationTextType
{
    /// <summary>
    /// Unknown is the only member, so it is also the default value.
    /// </summary>
    Unknown
}
