/*
 * Stand-in for InLobbyConfig, another mod: only what the plug-in reaches through reflection and the
 * host's part calls. It keeps the entries of its lobby panel, each with its sections of switches,
 * and draws nothing.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using InLobbyConfig.Fields;

namespace InLobbyConfig
{
    [BepInPlugin("com.KingEnderBrine.InLobbyConfig", "InLobbyConfig", "1.0.0")]
    public sealed class InLobbyConfigPlugin : BaseUnityPlugin
    {
    }

    public sealed class ModConfigEntry
    {
        public string DisplayName { get; set; } = "";

        /// <summary>Each section's fields, by the section's name.</summary>
        public Dictionary<string, List<IConfigField>> SectionFields { get; } = [];
    }

    public static class ModConfigCatalog
    {
        /// <summary>The entries that the panel shows, in the order they were added.</summary>
        public static List<ModConfigEntry> Entries { get; } = [];

        public static void Add(ModConfigEntry entry) => Entries.Add(entry);
    }
}

namespace InLobbyConfig.Fields
{
    public interface IConfigField
    {
    }

    /// <summary>A switch that shows the getter's value and calls the setter when flipped.</summary>
    public sealed class BooleanConfigField(string name, string tooltip, Func<bool> getter, Action<bool> setter) : IConfigField
    {
        public string Name { get; } = name;
        public string Tooltip { get; } = tooltip;
        public bool Value => getter();

        public void Flip() => setter(!getter());
    }
}
