/*
 * Checks DropRules directly, without the host: which Command drops land as items under each pair
 * of switches, that null arguments throw, and which kind text each mix of decay and rental gets.
 */
using System;
using CommandExempt;
using Xunit;

namespace Tests;

public class DropTests
{
    /// <summary>
    /// Builds a Command drop with neither Delusion nor plain, so only decay and rental vary. Kind
    /// and the null case need nothing more.
    /// </summary>
    private static Drop Drop(float decay, bool rental = false) => new(true, false, false, decay, rental);

    /// <summary>
    /// Each row gives the drop's five fields, then the temporary and ethereal switches, then the
    /// expected answer. A decay of 30 makes the drop temporary and 0 does not, and rental makes it
    /// ethereal. The drop lands as an item only when one of its kinds has its switch on.
    /// </summary>
    [Theory]
    [InlineData(false, false, false, 30f, false, true, true, false)]   // no Command flag
    [InlineData(true, true, false, 30f, false, true, true, false)]     // Delusion
    [InlineData(true, false, true, 30f, true, true, true, false)]      // already plain
    [InlineData(true, false, false, 30f, false, true, false, true)]    // temporary, its switch on
    [InlineData(true, false, false, 30f, false, false, true, false)]   // temporary, its switch off
    [InlineData(true, false, false, 0f, true, true, true, true)]       // rental, its switch on
    [InlineData(true, false, false, 0f, true, true, false, false)]     // rental, its switch off
    [InlineData(true, false, false, 30f, true, false, true, true)]     // temporary rental: either switch
    [InlineData(true, false, false, 30f, true, true, false, true)]
    [InlineData(true, false, false, 0f, false, true, true, false)]     // DecayValue 0 is not temporary
    public void LandsAsItem(bool command, bool delusion, bool plain, float decay, bool rental,
        bool temporaryItems, bool etherealItems, bool expected)
    {
        var drop = new Drop(command, delusion, plain, decay, rental);
        Assert.Equal(expected, DropRules.LandsAsItem(drop, new Settings(temporaryItems, etherealItems)));
    }

    [Fact]
    public void NullArgumentsThrow()
    {
        Assert.Throws<ArgumentNullException>(() => DropRules.LandsAsItem(null!, new Settings(true, true)));
        Assert.Throws<ArgumentNullException>(() => DropRules.LandsAsItem(Drop(30f), null!));
        Assert.Throws<ArgumentNullException>(() => DropRules.Kind(null!));
    }

    /// <summary>
    /// Both kinds are joined with "and", and a drop that is neither gets "normal".
    /// </summary>
    [Theory]
    [InlineData(30f, true, "temporary and ethereal")]
    [InlineData(30f, false, "temporary")]
    [InlineData(0f, true, "ethereal")]
    [InlineData(0f, false, "normal")]
    public void Kind(float decay, bool rental, string expected) =>
        Assert.Equal(expected, DropRules.Kind(Drop(decay, rental)));
}
