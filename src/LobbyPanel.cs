/*
 * Registers the two boolean settings on InLobbyConfig's panel entirely through reflection on that
 * plugin's assembly, which is found through BepInEx's table of loaded plugins. Add builds a
 * ModConfigEntry named after the mod and fills a list of switches made by Switch under the mod's
 * section. It then hands the entry to the catalog's static Add. It returns false when the plugin
 * is absent. A missing type, member or constructor throws instead, and Plugin's caller catches and
 * logs that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;

namespace CommandExempt;

/// <summary>
/// The two switches on the lobby panel of InLobbyConfig, so the setting can be made
/// before the run starts.
///
/// Everything goes through reflection, so InLobbyConfig is not needed to build or
/// run the mod. If a release renames any of the types or members used here, the
/// panel is not added, a warning is logged, and everything else keeps working.
/// </summary>
internal static class LobbyPanel
{
    public const string InLobbyConfigGuid = "com.KingEnderBrine.InLobbyConfig";

    private const string Root = "InLobbyConfig.";
    private const string Fields = "InLobbyConfig.Fields.";

    /// <summary>
    /// Adds the two switches to the panel. Returns whether it did.
    /// </summary>
    public static bool Add(ConfigEntry<bool> temporary, ConfigEntry<bool> ethereal)
    {
        // A plugin that is listed but has no instance is treated as absent.
        if (!Chainloader.PluginInfos.TryGetValue(InLobbyConfigGuid, out var pluginInfo)
            || pluginInfo.Instance == null)
        {
            return false;
        }

        var assembly = pluginInfo.Instance.GetType().Assembly;
        var entryType = TypeIn(assembly, Root + "ModConfigEntry");
        var fieldType = TypeIn(assembly, Fields + "IConfigField");

        var entry = Activator.CreateInstance(entryType)!;
        entryType.GetProperty("DisplayName")!.SetValue(entry, Plugin.Name);

        // The list must be a List of the panel's own field interface, a type known only at run
        // time. So it is built with MakeGenericType and filled through the non-generic IList.
        var fields = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(fieldType))!;
        fields.Add(Switch(assembly, temporary, SettingTexts.Temporary));
        fields.Add(Switch(assembly, ethereal, SettingTexts.Ethereal));

        // The mod's own section, so the settings stay together the way they are
        // laid out on the settings page.
        var sections = (IDictionary)entryType.GetProperty("SectionFields")!.GetValue(entry)!;
        sections[SettingTexts.Section] = fields;

        var catalogType = TypeIn(assembly, Root + "ModConfigCatalog");
        var add = catalogType.GetMethod("Add", BindingFlags.Public | BindingFlags.Static)!;
        add.Invoke(null, [entry]);
        return true;
    }

    private static object Switch(Assembly assembly, ConfigEntry<bool> setting, SettingText text)
    {
        var switchType = TypeIn(assembly, Fields + "BooleanConfigField");

        var constructor = switchType.GetConstructor([
            typeof(string), typeof(string), typeof(Func<bool>), typeof(Action<bool>)
        ]) ?? throw new MissingMethodException(switchType.FullName, ".ctor");

        // The delegates close over the ConfigEntry itself, so the panel reads and writes the same
        // value as the config file and the settings page. A flip here is therefore seen by the
        // next drop.
        return constructor.Invoke([
            text.Label,
            text.Description,
            new Func<bool>(() => setting.Value),
            new Action<bool>(value => setting.Value = value),
        ]);
    }

    /// <summary>
    /// Turns a missing type into a TypeLoadException that names it, instead of a null that would
    /// fail later without the name.
    /// </summary>
    private static Type TypeIn(Assembly assembly, string name) =>
        assembly.GetType(name) ?? throw new TypeLoadException($"InLobbyConfig has no type {name}");
}
