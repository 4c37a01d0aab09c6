using System.Linq;
using BepInEx.Bootstrap;
using CommandExempt;
using Example;
using InLobbyConfig;
using InLobbyConfig.Fields;
using RoR2;
using Xunit;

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

        HostFixture.Printed(() => Host.Command("lobby Ethereal items"));
        try
        {
            Assert.Contains("The game made a Command Essence of Tooth.", HostFixture.Printed(() => Host.Command("drop Tooth command rental")));
        }
        finally
        {
            HostFixture.Printed(() => Host.Command("lobby Ethereal items"));
        }
    }

    [Fact]
    public void WithoutInLobbyConfigTheGamesLoadAddsNoEntryAndLogsNothing()
    {
        var info = Chainloader.PluginInfos[LobbyPanel.InLobbyConfigGuid];
        Chainloader.PluginInfos.Remove(LobbyPanel.InLobbyConfigGuid);
        try
        {
            Assert.Equal("", HostFixture.Printed(() => RoR2Application.onLoad!()));
            Assert.Single(ModConfigCatalog.Entries);
        }
        finally
        {
            Chainloader.PluginInfos[LobbyPanel.InLobbyConfigGuid] = info;
        }
    }
}
