/*
 * Stand-in for Risk of Options, another mod: only what the plug-in and the host's part call. It
 * keeps each mod's settings page (name, description, icon and options in order) and draws nothing.
 */
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;
using UnityEngine;

namespace RiskOfOptions
{
    [BepInPlugin("com.rune580.riskofoptions", "RiskOfOptions", "1.0.0")]
    public sealed class RiskOfOptionsPlugin : BaseUnityPlugin
    {
    }

    public sealed class ModPage(string name)
    {
        public string Name { get; } = name;
        public string? Description { get; set; }
        public Sprite? Icon { get; set; }
        public List<CheckBoxOption> Options { get; } = [];
    }

    public static class ModSettingsManager
    {
        /// <summary>Each mod's page, by GUID.</summary>
        public static Dictionary<string, ModPage> Pages { get; } = [];

        public static void AddOption(CheckBoxOption option, string guid, string name) => Page(guid, name).Options.Add(option);

        public static void SetModDescription(string description, string guid, string name) => Page(guid, name).Description = description;

        public static void SetModIcon(Sprite icon, string guid, string name) => Page(guid, name).Icon = icon;

        private static ModPage Page(string guid, string name) =>
            Pages.TryGetValue(guid, out var page) ? page : Pages[guid] = new ModPage(name);
    }
}

namespace RiskOfOptions.OptionConfigs
{
    public sealed class CheckBoxConfig
    {
        public string name = "";
        public string description = "";
    }
}

namespace RiskOfOptions.Options
{
    /// <summary>A checkbox that shows its entry's value and sets it when clicked.</summary>
    public sealed class CheckBoxOption(ConfigEntry<bool> entry, CheckBoxConfig config)
    {
        public CheckBoxConfig Config { get; } = config;
        public bool Value => entry.Value;

        public void Click() => entry.Value = !entry.Value;
    }
}
