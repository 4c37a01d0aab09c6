using System;
using System.IO;
using CommandExempt;
using Example;
using Xunit;
using static Tests.HostFixture;

namespace Tests;

/// <summary>
/// The plug-in as the example's host loads it, once per test run: its state is static and Harmony
/// patches CreatePickup once.
/// </summary>
public sealed class HostFixture
{
    public static readonly string ConfigPath = Path.Combine(AppContext.BaseDirectory, "BepInEx", "config", Plugin.Guid + ".cfg");

    public HostFixture()
    {
        // Values saved by an earlier run would change the defaults the tests expect.
        if (File.Exists(ConfigPath))
        {
            File.Delete(ConfigPath);
        }

        LoadOutput = Printed(Host.Start);
    }

    public string LoadOutput { get; }

    /// <summary>What the action writes to standard output, where the plug-in logs.</summary>
    public static string Printed(Action action)
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }

        return output.ToString();
    }

    /// <summary>What the example prints for one typed line.</summary>
    public static string Typed(string line) => Printed(() => Host.Command(line));
}

[CollectionDefinition(nameof(HostFixture))]
public sealed class HostCollection : ICollectionFixture<HostFixture>;

[Collection(nameof(HostFixture))]
public class PluginTests(HostFixture host)
{
    private const string Note = " landed as the item, not a Command Essence.";
    private const string AtDebug = " Further ones this run are logged at Debug level.";

    [Fact]
    public void LoadingBindsTheConfigPatchesAndSaysReady()
    {
        Assert.Contains("[Info: CommandExempt] Ready: temporary items land as items, ethereal items land as items.", host.LoadOutput);
        Assert.Contains("TemporaryItems = True", File.ReadAllText(HostFixture.ConfigPath));
    }

    [Fact]
    public void OnlyTemporaryAndEtherealCommandDropsLandAsItems()
    {
        Assert.Contains("The game made Syringe, temporary (30 s).", Typed("drop Syringe command decay=30"));
        Assert.Contains("The game made Tooth, ethereal.", Typed("drop Tooth command rental"));
        Assert.Contains("The game made a Command Essence of Battery.", Typed("drop Battery command"));

        // Left as the game makes them, with no note from the plug-in.
        var delusion = Typed("drop Syringe command delusion decay=30");
        Assert.Contains("The game made a Command Essence of Syringe.", delusion);
        var plain = Typed("drop Syringe command plain decay=30");
        Assert.Contains("The game made Syringe, temporary (30 s).", plain);
        Assert.DoesNotContain(Note, delusion + plain);
    }

    [Fact]
    public void TheNoteIsAtInfoOncePerKindPerRun()
    {
        Typed("run");
        Assert.Contains($"[Info: CommandExempt] temporary Quick Syringe{Note}{AtDebug}", Typed("drop Syringe command decay=30"));
        var next = Typed("drop Syringe command decay=30");
        Assert.Contains($"[Debug: CommandExempt] temporary Quick Syringe{Note}", next);
        Assert.DoesNotContain(AtDebug, next);

        // A token with no text shows the internal name.
        Assert.Contains($"[Info: CommandExempt] ethereal Prototype{Note}{AtDebug}", Typed("drop Prototype command rental"));

        Typed("run");
        Assert.Contains($"[Info: CommandExempt] temporary Quick Syringe{Note}{AtDebug}", Typed("drop Syringe command decay=30"));
    }
}
