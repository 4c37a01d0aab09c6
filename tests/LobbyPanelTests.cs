/*
 * Checks the InLobbyConfig entry that the plug-in adds when the shared host raises the game's
 * load, and that flipping a switch there changes the next Command drop. Also checks that, with
 * InLobbyConfig no longer listed, raising the load again adds no entry and logs nothing.
 */
using System.Linq;
using BepInEx.Bootstrap;
using CommandExempt;
using InLobbyConfig;
using InLobbyConfig.Fields;
using RoR2;
using Xunit;
using static Tests.HostFixture;

namespace Tests;

[Collection(nameof(HostFixture))]
public class LobbyPanelTests(HostFixture host)
{
    [Fact]
    public void AfterTheGamesLoadThePanelHoldsBothSwitchesAndAFlipReachesTheNextDrop()
    {
        Assert.Single(host.LoadOutput.Split('\n'), line => line.Contains("[Info: CommandExempt] Lobby panel added."));
        var entry = Assert.Single(ModConfigCatalog.Entries);
        Assert.Equal(Plugin.Name, entry.DisplayName);
        var (section, fields) = Assert.Single(entry.SectionFields);
        Assert.Equal(SettingTexts.Section, section);
        Assert.Equal(
            [(SettingTexts.Temporary.Label, SettingTexts.Temporary.Description, true), (SettingTexts.Ethereal.Label, SettingTexts.Ethereal.Description, true)],
            fields.Cast<BooleanConfigField>().Select(field => (field.Name, field.Tooltip, field.Value)));

        // Turns Ethereal items off, so the rental drop stays an Essence. The finally flips it
        // back, because the collection's other tests share this state.
        Typed("lobby Ethereal items");
        try
        {
            Assert.Contains("The game made a Command Essence of Tooth.", Typed("drop Tooth command rental"));
        }
        finally
        {
            Typed("lobby Ethereal items");
        }
    }

    [Fact]
    public void WithoutInLobbyConfigTheGamesLoadAddsNoEntryAndLogsNothing()
    {
        // Taking InLobbyConfig out of PluginInfos makes it look absent to the plug-in. The finally
        // puts it back so the other tests still find it.
        var info = Chainloader.PluginInfos[LobbyPanel.InLobbyConfigGuid];
        Chainloader.PluginInfos.Remove(LobbyPanel.InLobbyConfigGuid);
        try
        {
            Assert.Equal("", Printed(() => RoR2Application.onLoad!()));
            // Only the entry added at start is there, so this load added none.
            Assert.Single(ModConfigCatalog.Entries);
        }
        finally
        {
            Chainloader.PluginInfos[LobbyPanel.InLobbyConfigGuid] = info;
        }
    }
}
