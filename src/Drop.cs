/*
 * Decides, with no game types involved, whether a drop flagged for the Artifact of Command lands
 * as its item. Plugin's prefix builds a Drop from the pending pickup and a Settings from the two
 * config values. DropRules.LandsAsItem gives the answer, and DropLog picks Info or Debug for the
 * note. Kind maps a drop to one of four words that serve both as log text and as DropLog's key, so
 * changing those strings changes which drops share a once-per-run note. The only state is
 * DropLog's set of kinds already shown, which NewRun empties.
 */
namespace CommandExempt;

/// <summary>
/// One Command Essence drop, as far as the decision cares: what turns it into a
/// Command Essence, and what decides what the player gets.
/// </summary>
public sealed class Drop
{
    public Drop(bool command, bool delusion, bool alreadyPlain, float decayValue, bool isRental)
    {
        Command = command;
        Delusion = delusion;
        AlreadyPlain = alreadyPlain;
        DecayValue = decayValue;
        IsRental = isRental;
    }

    /// <summary>
    /// Whether the drop carries the Artifact of Command's flag, so it would become
    /// a Command Essence.
    /// </summary>
    public bool Command { get; }

    /// <summary>
    /// Whether the drop carries the Artifact of Delusion's flag.
    /// </summary>
    public bool Delusion { get; }

    /// <summary>
    /// Whether the drop already ignores artifact-based replacements, so it lands as
    /// its item anyway.
    /// </summary>
    public bool AlreadyPlain { get; }

    /// <summary>Seconds left of the item's temporariness; positive means temporary.</summary>
    public float DecayValue { get; }

    /// <summary>
    /// Whether the item is a rental, which the player sees as ethereal.
    /// </summary>
    public bool IsRental { get; }

    /// <summary>
    /// Only a strictly positive DecayValue counts: 0f, and any negative value, reads as not
    /// temporary.
    /// </summary>
    public bool IsTemporary => DecayValue > 0f;
}

/// <summary>
/// The player's two switches. Read by the decision and by the lobby panel.
/// </summary>
public sealed class Settings
{
    public Settings(bool temporaryItems, bool etherealItems)
    {
        TemporaryItems = temporaryItems;
        EtherealItems = etherealItems;
    }

    public bool TemporaryItems { get; }
    public bool EtherealItems { get; }
}

/// <summary>
/// Whether a drop lands as its item or as the Command Essence of its pickup grid.
/// No game types and no settings files here, so a test needs neither BepInEx nor
/// the catalogs.
/// </summary>
public static class DropRules
{
    /// <summary>
    /// Whether the player is meant to end up with the item itself.
    /// </summary>
    public static bool LandsAsItem(Drop drop, Settings settings)
    {
        if (drop == null) throw new System.ArgumentNullException(nameof(drop));
        if (settings == null) throw new System.ArgumentNullException(nameof(settings));

        // Without the Artifact of Command the drop is never a Command Essence, and a
        // Delusion drop or one that already ignores the replacement is left as the
        // game makes it.
        if (!drop.Command || drop.Delusion || drop.AlreadyPlain) return false;

        // Each switch applies only to its own kind, and either one is enough. A drop with
        // DecayValue 30 that is not a rental, with TemporaryItems off and EtherealItems on, gives
        // (true && false) || (false && true) = false, so it stays an Essence. A temporary rental
        // under the same settings lands as its item through the ethereal switch.
        return (drop.IsTemporary && settings.TemporaryItems)
               || (drop.IsRental && settings.EtherealItems);
    }

    /// <summary>
    /// What the drop is, in words for the log. An item can be both temporary and
    /// ethereal.
    /// </summary>
    public static string Kind(Drop drop)
    {
        if (drop == null) throw new System.ArgumentNullException(nameof(drop));

        // This check comes first because otherwise a temporary rental would stop at the next line
        // as just "temporary".
        if (drop.IsTemporary && drop.IsRental) return "temporary and ethereal";
        if (drop.IsTemporary) return "temporary";
        return drop.IsRental ? "ethereal" : "normal";
    }
}

/// <summary>
/// The informational note about a drop that landed as its item, kept to one
/// per kind per run: Further ones this run go to the log as Debug. Plain data, no
/// game types, so a test needs nothing.
/// </summary>
public sealed class DropLog
{
    /// <summary>
    /// Kind strings already logged at Info during the current run.
    /// </summary>
    private readonly System.Collections.Generic.HashSet<string> shown = [];

    /// <summary>
    /// Whether this drop's kind has not been shown at Info this run, and shows it.
    /// </summary>
    public bool ShowsAtInfo(Drop drop)
    {
        // HashSet.Add returns true only for a kind not yet in the set. The first temporary drop of
        // a run gives true and the second gives false. The first temporary-and-ethereal drop gives
        // true again, since it is its own kind.
        return shown.Add(DropRules.Kind(drop));
    }

    /// <summary>
    /// Forgets what has been shown; call it when a run starts.
    /// </summary>
    public void NewRun()
    {
        shown.Clear();
    }

    /// <summary>
    /// The note about a drop that landed as its item and, when it is shown at Info,
    /// a second sentence saying that further ones go to Debug.
    /// </summary>
    public static string Line(Drop drop, string itemName, bool atInfo)
    {
        // The kind word starts the line, directly followed by the item name, e.g. "temporary and
        // ethereal" then the name then "landed as the item, not a Command Essence."
        var line = $"{DropRules.Kind(drop)} {itemName} landed as the item, not a Command Essence.";
        return atInfo ? line + " Further ones this run are logged at Debug level." : line;
    }
}
