/*
 * Stand-in for the game's own types (namespace RoR2): a plain one that lets the plug-in's code run.
 * The host registers its pickups and texts and raises onLoad and onRunStartGlobal. CreatePickup
 * does as the game does with the Artifact of Command, and prints what it made.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace RoR2;

public readonly record struct PickupIndex(int value);

public sealed class PickupDef(string internalName, string nameToken)
{
    public readonly string internalName = internalName;
    public readonly string nameToken = nameToken;
}

public static class PickupCatalog
{
    private static readonly List<PickupDef> pickups = [];

    /// <summary>The host's part: registers a pickup and gives its index.</summary>
    public static PickupIndex Register(string internalName, string nameToken)
    {
        pickups.Add(new PickupDef(internalName, nameToken));
        return new PickupIndex(pickups.Count - 1);
    }

    public static PickupDef? GetPickupDef(PickupIndex index) =>
        index.value >= 0 && index.value < pickups.Count ? pickups[index.value] : null;
}

public static class Language
{
    /// <summary>The host's part: the text of each token.</summary>
    public static readonly Dictionary<string, string> strings = [];

    public static string GetString(string token) => strings.GetValueOrDefault(token, token);
}

public struct Pickup
{
    public PickupIndex pickupIndex;
    public float decayValue;
    public bool isRental;
    public bool ignoreArtifactBasedPickupReplacements;
}

public static class GenericPickupController
{
    [Flags]
    public enum PickupArtifactFlag { NONE = 0, COMMAND = 1, DELUSION = 2 }

    public struct CreatePickupInfo
    {
        public PickupArtifactFlag artifactFlag;
        public Pickup pickup;
    }
}

public sealed class PickupDropletController(GenericPickupController.CreatePickupInfo createPickupInfo)
{
    private GenericPickupController.CreatePickupInfo createPickupInfo = createPickupInfo;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CreatePickup()
    {
        var pickup = createPickupInfo.pickup;
        var name = PickupCatalog.GetPickupDef(pickup.pickupIndex)?.internalName ?? pickup.pickupIndex.ToString();
        var made = (createPickupInfo.artifactFlag & GenericPickupController.PickupArtifactFlag.COMMAND) != 0
                   && !pickup.ignoreArtifactBasedPickupReplacements
            ? $"a Command Essence of {name}"
            : name + (pickup.decayValue > 0f ? $", temporary ({pickup.decayValue} s)" : "") + (pickup.isRental ? ", ethereal" : "");

        Console.WriteLine($"The game made {made}.");
    }
}

public sealed class Run
{
    /// <summary>Raised by the host when a run starts.</summary>
    public static Action<Run>? onRunStartGlobal;
}

public static class RoR2Application
{
    /// <summary>Raised by the host once the game has loaded.</summary>
    public static Action? onLoad;
}
