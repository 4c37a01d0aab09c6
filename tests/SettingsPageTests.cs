/*
 * Checks the plug-in's Risk of Options page on the shared host: its two checkboxes, its
 * description and its icon. It also checks that unchecking Temporary items keeps the next
 * temporary Command drop an Essence and saves False, and where SettingsPage.Add looks for
 * icon.png.
 */
using System;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using BepInEx.Logging;
using CommandExempt;
using RiskOfOptions;
using Xunit;
using static Tests.HostFixture;

namespace Tests;

[Collection(nameof(HostFixture))]
public class SettingsPageTests
{
    [Fact]
    public void ThePageHoldsBothSwitchesItsDescriptionAndTheIcon()
    {
        var page = ModSettingsManager.Pages[Plugin.Guid];
        Assert.Equal(
            [(SettingTexts.Temporary.Label, SettingTexts.Temporary.Description), (SettingTexts.Ethereal.Label, SettingTexts.Ethereal.Description)],
            page.Options.Select(option => (option.Config.name, option.Config.description)));
        Assert.Equal(SettingTexts.PageDescription, page.Description);
        Assert.NotNull(page.Icon);
    }

    [Fact]
    public void ClickingASwitchOffKeepsTheNextDropAnEssenceAndSavesIt()
    {
        // Clicks the checkbox off. The finally clicks it back, because the host and its config
        // file are shared by the collection.
        Typed("page Temporary items");
        try
        {
            Assert.Contains("The game made a Command Essence of Syringe.", Typed("drop Syringe command decay=30"));
            Assert.Contains($"{SettingTexts.Temporary.Key} = False", File.ReadAllText(HostFixture.ConfigPath));
        }
        finally
        {
            Typed("page Temporary items");
        }
    }

    /// <summary>
    /// A PNG icon.png one folder above the DLL is found; an icon.png beside it that is no PNG ends
    /// the search with no icon.
    /// </summary>
    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void TheIconIsLookedForBesideTheDllThenOneFolderAbove(bool noPngBeside, bool found)
    {
        // Builds a temporary folder with a plugins subfolder and a real icon.png in the folder,
        // one level above a DLL placed in plugins.
        var folder = Directory.CreateTempSubdirectory().FullName;
        var plugins = Directory.CreateDirectory(Path.Combine(folder, "plugins")).FullName;
        File.Copy(Path.Combine(AppContext.BaseDirectory, "icon.png"), Path.Combine(folder, "icon.png"));
        if (noPngBeside)
        {
            File.WriteAllText(Path.Combine(plugins, "icon.png"), "no PNG");
        }

        // Binds an entry in its own config file inside the temporary folder, so the shared config
        // file stays untouched. The same entry serves as both switches.
        var entry = new ConfigFile(Path.Combine(folder, "test.cfg")).Bind("General", "Switch", true, "");
        var page = ModSettingsManager.Pages[Plugin.Guid];
        // Removes the shared page so that Add builds a fresh one, and puts it back afterwards.
        ModSettingsManager.Pages.Remove(Plugin.Guid);
        try
        {
            SettingsPage.Add(entry, entry, Path.Combine(plugins, "CommandExempt.dll"), new ManualLogSource("Test"));
            Assert.Equal(found, ModSettingsManager.Pages[Plugin.Guid].Icon != null);
        }
        finally
        {
            ModSettingsManager.Pages[Plugin.Guid] = page;
            Directory.Delete(folder, true);
        }
    }
}
