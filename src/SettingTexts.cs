/*
 * Holds every player-facing word and the config key of the two settings. Plugin's config binding,
 * SettingsPage and LobbyPanel all read these same objects.
 */
namespace CommandExempt;

/// <summary>
/// One setting, as it appears everywhere the player can see it: the key and value
/// in the config file, the switch on the Risk of Options page, and the switch on
/// the lobby panel.
/// </summary>
public sealed class SettingText
{
    public SettingText(string key, string label, string description)
    {
        Key = key;
        Label = label;
        Description = description;
    }

    public string Key { get; }
    public string Label { get; }
    public string Description { get; }
}

/// <summary>
/// The words of both settings, in one place so the settings page and the lobby
/// panel never say different things and the wording can be tested without the game.
/// </summary>
public static class SettingTexts
{
    /// <summary>
    /// The config section of both settings, and the Risk of Options category.
    /// </summary>
    public const string Section = "General";

    /// <summary>
    /// The paragraph above the list on the Risk of Options page.
    /// </summary>
    public const string PageDescription =
        "With the Artifact of Command, temporary and ethereal items land as the item instead of a Command " +
        "Essence. Every other drop still becomes one. Only the host needs CommandExempt, and only the host's " +
        "settings count.";

    /// <summary>
    /// Key is the BepInEx config key. Renaming it leaves values saved under the old key unread, and
    /// Plugin's default of on applies.
    /// </summary>
    public static readonly SettingText Temporary = new(
        "TemporaryItems",
        "Temporary items",
        "In Command runs, temporary items land as the item instead of a Command Essence, and stay temporary. " +
        "A change applies to the next drop. Only the host's setting counts.");

    /// <summary>
    /// Same layout as Temporary. Label names the checkbox and the panel switch, and Description is
    /// the text shown with it in both places and in the config file.
    /// </summary>
    public static readonly SettingText Ethereal = new(
        "EtherealItems",
        "Ethereal items",
        "In Command runs, ethereal items land as the item instead of a Command Essence, and stay ethereal. " +
        "A change applies to the next drop. Only the host's setting counts.");
}
