/*
 * Puts the two settings on the Risk of Options page as checkboxes bound to the same ConfigEntry
 * objects. It sets the page description from SettingTexts and adds an icon when the mod's package
 * has one. Plugin calls Add only after finding the Risk of Options GUID, and it catches anything
 * Add throws. Only the icon loading catches its own errors, falling back to no icon.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using BepInEx.Configuration;
using BepInEx.Logging;
using RiskOfOptions;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;
using UnityEngine;

namespace CommandExempt;

/// <summary>
/// The two switches on Risk of Options' settings page.
///
/// Only the host's settings count, as the page description says.
/// </summary>
internal static class SettingsPage
{
    /// <summary>
    /// Kept out of line so that Risk of Options is only loaded when this method
    /// runs, which happens only when Risk of Options is installed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Add(
        ConfigEntry<bool> temporary,
        ConfigEntry<bool> ethereal,
        string dllPath,
        ManualLogSource log)
    {
        AddSwitch(temporary, SettingTexts.Temporary);
        AddSwitch(ethereal, SettingTexts.Ethereal);

        ModSettingsManager.SetModDescription(
            SettingTexts.PageDescription,
            Plugin.Guid,
            Plugin.Name);

        // The icon.png of the mod's package, next to the plugin or one folder above.
        var icon = LoadPackageIcon(dllPath, log);
        if (icon != null)
        {
            ModSettingsManager.SetModIcon(icon, Plugin.Guid, Plugin.Name);
        }
    }

    private static void AddSwitch(ConfigEntry<bool> entry, SettingText text)
    {
        var config = new CheckBoxConfig { name = text.Label, description = text.Description };
        ModSettingsManager.AddOption(new CheckBoxOption(entry, config), Plugin.Guid, Plugin.Name);
    }

    private static Sprite? LoadPackageIcon(string dllPath, ManualLogSource log)
    {
        try
        {
            var directory = Path.GetDirectoryName(dllPath);
            // Looks in the DLL's folder and then its parent, at most two folders. The search ends
            // early when GetDirectoryName returns null at a root.
            for (var level = 0; level < 2 && directory != null; level++, directory = Path.GetDirectoryName(directory))
            {
                var candidate = Path.Combine(directory, "icon.png");
                if (!File.Exists(candidate))
                {
                    continue;
                }

                // The 2 by 2 size is only a starting size; LoadImage resizes the texture to the
                // decoded image.
                var texture = new Texture2D(2, 2);
                if (!ImageConversion.LoadImage(texture, File.ReadAllBytes(candidate)))
                {
                    // A file that is found but does not decode ends the search with no icon,
                    // without trying the folder above.
                    return null;
                }

                // The sprite covers the whole texture with its pivot at the centre.
                return Sprite.Create(
                    texture,
                    new Rect(0f, 0f, texture.width, texture.height),
                    new Vector2(0.5f, 0.5f));
            }
        }
        catch (Exception exception)
        {
            log.LogWarning($"Could not load the settings page icon: {exception.Message}");
        }

        return null;
    }
}
