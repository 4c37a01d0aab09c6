/*
 * The host's part and no more. As BepInEx with Risk of Options installed, it loads that plug-in's
 * stand-in and then CommandExempt, so that its Awake runs. As the game, it registers a few pickups
 * with their texts, raises the game's load and starts a run. Command then does what a typed line
 * asks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BepInEx.Bootstrap;
using CommandExempt;
using RiskOfOptions;
using RoR2;
using static RoR2.GenericPickupController;

namespace Example;

public static class Host
{
    private const string Commands =
        "drop <internal name> [command] [delusion] [plain] [decay=<seconds>] [rental], run";

    private static readonly Dictionary<string, PickupIndex> pickups = [];

    public static void Start()
    {
        Chainloader.Load(typeof(RiskOfOptionsPlugin));
        Chainloader.Load(typeof(Plugin));

        Register("Syringe", "ITEM_SYRINGE_NAME", "Quick Syringe");
        Register("Tooth", "ITEM_TOOTH_NAME", "Lucky Tooth");
        Register("Battery", "ITEM_BATTERY_NAME", "Spare Battery");
        // Its token has no text, so the plug-in's note shows the internal name.
        Register("Prototype", "ITEM_PROTOTYPE_NAME", null);

        RoR2Application.onLoad?.Invoke();
        NewRun();
    }

    /// <summary>Does what one line of input asks, or says in one line that it can't.</summary>
    public static void Command(string line)
    {
        switch (line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            case ["drop", var name, .. var flags]:
                Drop(name, flags);
                break;
            case ["run"]:
                NewRun();
                break;
            default:
                Console.WriteLine($"Unknown command \"{line}\". The commands: {Commands}.");
                break;
        }
    }

    private static void Register(string internalName, string nameToken, string? text)
    {
        pickups[internalName] = PickupCatalog.Register(internalName, nameToken);
        if (text != null)
        {
            Language.strings[nameToken] = text;
        }
    }

    private static void NewRun()
    {
        Console.WriteLine("A run starts.");
        Run.onRunStartGlobal?.Invoke(new Run());
    }

    private static void Drop(string name, string[] flags)
    {
        if (!pickups.TryGetValue(name, out var index))
        {
            Console.WriteLine($"No pickup is named {name}. The pickups: {string.Join(", ", pickups.Keys)}.");
            return;
        }

        var info = new CreatePickupInfo { pickup = new Pickup { pickupIndex = index } };
        foreach (var flag in flags)
        {
            switch (flag)
            {
                case "command":
                    info.artifactFlag |= PickupArtifactFlag.COMMAND;
                    break;
                case "delusion":
                    info.artifactFlag |= PickupArtifactFlag.DELUSION;
                    break;
                case "plain":
                    info.pickup.ignoreArtifactBasedPickupReplacements = true;
                    break;
                case "rental":
                    info.pickup.isRental = true;
                    break;
                case var _ when flag.StartsWith("decay=")
                                && float.TryParse(flag["decay=".Length..], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                    info.pickup.decayValue = seconds;
                    break;
                default:
                    Console.WriteLine($"Unknown drop word \"{flag}\". The commands: {Commands}.");
                    return;
            }
        }

        new PickupDropletController(info).CreatePickup();
    }
}
