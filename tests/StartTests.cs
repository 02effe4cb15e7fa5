using System;
using System.IO;
using Xunit;

public unsafe class StartTests
{
    [Fact]
    public void TheStartEnablesTheBarButtonsAfterStartUpAndPrintsTheScreen()
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { Assert.Equal(0, Module1.Main()); }
        finally { Console.SetOut(console); }
        Assert.Contains("active", output.ToString());
        Assert.Contains("buttons 11:enabled 12:enabled 13:enabled", output.ToString());
    }
}
