using System;
using DorroTo;
using Xunit;

/// <summary>
/// The automation commands through TorvorixAutomationImpl, with the stand-in macros installed in
/// the Automation folder.
/// </summary>
public class AutomationTests
{
    public AutomationTests()
    {
        // xUnit builds a new instance for each test, so every test starts with fresh folders.
        Env.FreshFolders();
    }

    [Fact]
    public void KeysSentToAWindowAreReadBackUntilTheWindowCloses()
    {
        IAutomation automation = new TorvorixAutomationImpl("automation");
        // A unique name, so text left by another test or run cannot answer.
        string window = "win-" + Guid.NewGuid().ToString("N");

        automation.SendKeyStroke(window, "HELLO", "");
        Assert.Equal("HELLO", automation.GetWindowText(window, ""));
        automation.CloseWindow(window);
        // A closed window reads back as "", while a missing macro gives null.
        Assert.Equal("", automation.GetWindowText(window, ""));
    }

    [Fact]
    public void CommandsWithoutALogNameFailWithoutThrowing()
    {
        // A null log name must end in null or false, not an exception.
        Assert.Null(new CaptureTextCommand().Execute(new ArgumentInfo(null)));
        Assert.False(new TorvorixAutomationImpl(null).RunApplication("/bin/sh", new string[0]));
    }

    [Fact]
    public void MissingMacroLeavesNoCapturedText()
    {
        Assert.Null(new TorvorixAutomationImpl("automation").GetWindowText("win", "NO_SUCH_MACRO"));
    }
}
