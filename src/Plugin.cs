/*
 * Wires the pure rules into the game. Awake binds the two config values and checks that
 * PickupDropletController.CreatePickup and its createPickupInfo field exist with the expected
 * shape. Only then does it patch a Harmony prefix onto CreatePickup. The prefix copies the pending
 * pickup's flags, decay and rental state into a Drop and asks DropRules. When the answer is yes,
 * it sets ignoreArtifactBasedPickupReplacements so the game leaves the pickup as the item. State
 * is static because the prefix is static: the config entries, the field accessor and one DropLog
 * that is emptied on every run start.
 */
using System;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using RoR2;

namespace CommandExempt;

[BepInPlugin(Guid, Name, Version)]
[BepInDependency("com.rune580.riskofoptions", BepInDependency.DependencyFlags.SoftDependency)]
[BepInDependency(LobbyPanel.InLobbyConfigGuid, BepInDependency.DependencyFlags.SoftDependency)]
public sealed class Plugin : BaseUnityPlugin
{
    public const string Guid = "fennovex.CommandExempt";
    public const string Name = "CommandExempt";
    public const string Version = "0.1.0";

    private static ManualLogSource log = null!;
    private static Harmony harmony = null!;

    private static ConfigEntry<bool> temporaryItems = null!;
    private static ConfigEntry<bool> etherealItems = null!;
    private static readonly DropLog dropLog = new();

    /// <summary>
    /// A ref accessor built once in Awake; writes through what it returns change the controller's
    /// own field.
    /// </summary>
    private static AccessTools.FieldRef<PickupDropletController, GenericPickupController.CreatePickupInfo> createPickupInfo = null!;

    private void Awake()
    {
        log = Logger;

        temporaryItems = Config.Bind(SettingTexts.Section, SettingTexts.Temporary.Key, true, SettingTexts.Temporary.Description);
        etherealItems = Config.Bind(SettingTexts.Section, SettingTexts.Ethereal.Key, true, SettingTexts.Ethereal.Description);

        var createPickup = AccessTools.Method(typeof(PickupDropletController), nameof(PickupDropletController.CreatePickup), []);
        var infoField = AccessTools.Field(typeof(PickupDropletController), "createPickupInfo");
        // On a mismatch, Awake returns before the patch, the run-start hook, the settings page and
        // the lobby panel are set up. The mod then does nothing beyond its bound config values.
        if (createPickup == null
            || infoField == null
            || infoField.FieldType != typeof(GenericPickupController.CreatePickupInfo))
        {
            Logger.LogError(
                $"The game has no {nameof(PickupDropletController)}.{nameof(PickupDropletController.CreatePickup)} or createPickupInfo "
                + "as CommandExempt knows them any more; CommandExempt changes nothing.");
            return;
        }

        createPickupInfo = AccessTools.FieldRefAccess<PickupDropletController, GenericPickupController.CreatePickupInfo>(infoField);
        // Clearing at each run start makes the once-per-kind Info note apply per run rather than
        // per session.
        Run.onRunStartGlobal += _ => dropLog.NewRun();

        harmony = new Harmony(Guid);
        harmony.Patch(createPickup,
            prefix: new HarmonyMethod(typeof(Plugin), nameof(CreatePickupPrefix)));

        Logger.LogInfo($"Ready: temporary items {OnOff(temporaryItems.Value)}, ethereal items {OnOff(etherealItems.Value)}.");

        AddSettingsPage();

        // The lobby panel is added once the game has loaded.
        RoR2Application.onLoad += AddLobbyPanel;
    }

    private void AddSettingsPage()
    {
        // The GUID is checked before calling SettingsPage, so no Risk of Options type is touched
        // when that mod is missing.
        if (!Chainloader.PluginInfos.ContainsKey("com.rune580.riskofoptions"))
        {
            return;
        }

        try
        {
            SettingsPage.Add(temporaryItems, etherealItems, Info.Location, Logger);
            Logger.LogInfo("Settings page added.");
        }
        catch (Exception exception)
        {
            Logger.LogWarning($"Could not add the settings page to Risk of Options: {exception}");
        }
    }

    private static void AddLobbyPanel()
    {
        try
        {
            if (LobbyPanel.Add(temporaryItems, etherealItems))
            {
                log.LogInfo("Lobby panel added.");
            }
        }
        catch (Exception exception)
        {
            log.LogWarning($"Could not add the lobby panel to InLobbyConfig: {exception}");
        }
    }

    /// <summary>
    /// The name the player sees on the item, or the internal name when the language
    /// has no text for its token.
    /// </summary>
    private static string ItemName(PickupIndex index)
    {
        var pickup = PickupCatalog.GetPickupDef(index);
        if (pickup == null)
        {
            return index.ToString();
        }

        var name = Language.GetString(pickup.nameToken);
        // A result equal to the token is treated as having no text, so the internal name is used
        // instead.
        return !string.IsNullOrEmpty(name) && name != pickup.nameToken ? name : pickup.internalName;
    }

    private static string OnOff(bool value) => value ? LandsAsItem : StaysEssence;

    private const string LandsAsItem = "land as items";
    private const string StaysEssence = "stay Command Essences";

    /// <summary>
    /// Runs before CreatePickup and marks the drop to land as its item when the rules
    /// say so. Any failure is logged and the game decides as usual.
    /// </summary>
    private static void CreatePickupPrefix(PickupDropletController __instance)
    {
        try
        {
            // info refers into the controller's field, while pickup is read out of it and written
            // back further down.
            ref var info = ref createPickupInfo(__instance);
            var pickup = info.pickup;
            var drop = new Drop(
                (info.artifactFlag & GenericPickupController.PickupArtifactFlag.COMMAND) != 0,
                (info.artifactFlag & GenericPickupController.PickupArtifactFlag.DELUSION) != 0,
                pickup.ignoreArtifactBasedPickupReplacements,
                pickup.decayValue,
                pickup.isRental);
            // Both switches are read again at every drop, so a change from either page applies to
            // the next one.
            var settings = new Settings(temporaryItems.Value, etherealItems.Value);

            if (!DropRules.LandsAsItem(drop, settings))
            {
                return;
            }

            pickup.ignoreArtifactBasedPickupReplacements = true;
            // Writes the changed pickup back through the reference, so CreatePickup, which runs
            // after this prefix, reads the flag from the controller.
            info.pickup = pickup;

            // Decided before building the line, because the line's second sentence depends on
            // whether this drop is the first of its kind this run.
            var atInfo = dropLog.ShowsAtInfo(drop);
            var line = DropLog.Line(drop, ItemName(pickup.pickupIndex), atInfo);
            if (atInfo)
            {
                log.LogInfo(line);
            }
            else
            {
                log.LogDebug(line);
            }
        }
        catch (Exception exception)
        {
            // The prefix returns void, so CreatePickup runs whether or not this catch is reached.
            log.LogError($"Could not read a landing drop; the game decides as usual: {exception}");
        }
    }
}
