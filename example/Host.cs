/*
 * The host's part and no more. As BepInEx with Risk of Options and InLobbyConfig installed, it
 * loads those plug-ins' stand-ins and then CommandExempt, so that its Awake runs. As the game, it
 * registers a few pickups with their texts, raises the game's load and starts a run. Command then
 * does what a typed line asks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BepInEx.Bootstrap;
using CommandExempt;
using InLobbyConfig;
using InLobbyConfig.Fields;
using RiskOfOptions;
using RiskOfOptions.Options;
using RoR2;
using static RoR2.GenericPickupController;

namespace Example;

public static class Host
{
    private const string Commands =
        "drop <internal name> [command] [delusion] [plain] [decay=<seconds>] [rental], run, page [<label>], lobby [<name>]";

    private static readonly Dictionary<string, PickupIndex> pickups = [];

    public static void Start()
    {
        Chainloader.Load(typeof(RiskOfOptionsPlugin));
        Chainloader.Load(typeof(InLobbyConfigPlugin));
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
            case ["page", .. var label]:
                Page(string.Join(' ', label));
                break;
            case ["lobby", .. var name]:
                Lobby(string.Join(' ', name));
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

    /// <summary>
    /// Prints the plug-in's Risk of Options page, or clicks the checkbox with that label and
    /// prints it again.
    /// </summary>
    private static void Page(string label)
    {
        var page = ModSettingsManager.Pages[Plugin.Guid];
        if (label == "")
        {
            Console.WriteLine($"{page.Name}: {page.Description}");
            Console.WriteLine(page.Icon == null ? "no icon" : $"icon {page.Icon.texture.width}x{page.Icon.texture.height}");
            page.Options.ForEach(PrintCheckBox);
            return;
        }

        var option = page.Options.Find(option => option.Config.name == label);
        if (option == null)
        {
            Console.WriteLine($"No checkbox is labelled {label}. The checkboxes: {string.Join(", ", page.Options.ConvertAll(option => option.Config.name))}.");
            return;
        }

        option.Click();
        PrintCheckBox(option);
    }

    private static void PrintCheckBox(CheckBoxOption option) =>
        Console.WriteLine($"[{(option.Value ? 'x' : ' ')}] {option.Config.name}: {option.Config.description}");

    /// <summary>
    /// Prints the InLobbyConfig panel, each entry with its sections of switches, or flips the
    /// switch with that name and prints it again.
    /// </summary>
    private static void Lobby(string name)
    {
        var switches = ModConfigCatalog.Entries
            .SelectMany(entry => entry.SectionFields.Values)
            .SelectMany(fields => fields.OfType<BooleanConfigField>())
            .ToList();
        if (name == "")
        {
            foreach (var entry in ModConfigCatalog.Entries)
            {
                Console.WriteLine(entry.DisplayName);
                foreach (var (section, fields) in entry.SectionFields)
                {
                    Console.WriteLine($"  {section}");
                    fields.OfType<BooleanConfigField>().ToList().ForEach(PrintSwitch);
                }
            }

            return;
        }

        var field = switches.Find(field => field.Name == name);
        if (field == null)
        {
            Console.WriteLine($"No switch is named {name}. The switches: {string.Join(", ", switches.Select(field => field.Name))}.");
            return;
        }

        field.Flip();
        PrintSwitch(field);
    }

    private static void PrintSwitch(BooleanConfigField field) =>
        Console.WriteLine($"    [{(field.Value ? 'x' : ' ')}] {field.Name}: {field.Tooltip}");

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
