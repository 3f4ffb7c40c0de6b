/*
 * Tests FrostConsolePlugin against the stub console by acting as both the loader and the engine.
 * One plug-in is built once into a static field, after a config file has been prepared for it, and
 * a single static Console serves as the host. Press stands for one frame with a key down, and
 * Submit stands for typing a line and pressing Enter. Both clear the shared Output first and
 * return that same list, so each assertion sees only what that call printed. Host, Plugin and
 * PasteMultiLine are static and shared by every test, so a test that changes a setting restores
 * it.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using FrostConsole;
using UnityEngine;
using Xunit;

// The plug-in is loaded once, as the loader does; Update is called as a frame is, InputText as on Enter.
public class FrostConsoleTests
{
    private const string ConfigPath = "BepInEx/config/frost.frostconsole.cfg";
    private static readonly Console Host = new();
    /// <summary>
    /// Static fields are initialised in declaration order, so Host already exists when Load hands
    /// it to Console.instance.
    /// </summary>
    private static readonly FrostConsolePlugin Plugin = Load();

    private static FrostConsolePlugin Load()
    {
        Directory.CreateDirectory("BepInEx/config");
        // This is written before the plug-in is built, so Bind finds Num3 saved and uses it
        // instead of the default. Keys missing from the file take their defaults, and Bind then
        // writes those back to the file.
        File.WriteAllText(ConfigPath, "[Presets]\nNum3 = say x | say y\n");
        Console.instance = Host;
        var plugin = new FrostConsolePlugin();
        Call(plugin, "Awake");
        return plugin;
    }

    // Awake and Update are private: the loader and the engine call them by name.
    private static void Call(FrostConsolePlugin plugin, string method) =>
        typeof(FrostConsolePlugin).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, null);

    private static List<string> Press(KeyCode key, bool consoleOpen = true)
    {
        Host.Output.Clear();
        Console.Visible = consoleOpen;
        Input.Pressed = key;
        Call(Plugin, "Update");
        // The key is cleared so that it counts as down for this one Update only.
        Input.Pressed = null;
        return Host.Output;
    }

    private static List<string> Submit(string text)
    {
        Host.Output.Clear();
        Host.m_input.text = text;
        Host.InputText();
        return Host.Output;
    }

    [Fact]
    public void LoadingBindsEveryKeyAndRunsThePresetSavedBefore()
    {
        Assert.Equal(new[] { "> say x", "> say y" }, Press(KeyCode.Keypad3));
        string saved = File.ReadAllText(ConfigPath);
        Assert.Contains("Num3 = say x | say y", saved);
        Assert.Contains("Num9 = spawn HardAntler 1 | spawn GreydwarfEye 10", saved);
        Assert.Contains("PasteMultiLine = True", saved);
    }

    [Fact]
    public void Keypad9RunsItsCommandsInOrderAndClearsTheInput()
    {
        Host.m_input.text = "typed";
        Assert.Equal(new[] { "> spawn HardAntler 1", "> spawn GreydwarfEye 10", "> spawn Flint 3", "> spawn Raspberry 1" },
            Press(KeyCode.Keypad9));
        Assert.Equal("", Host.m_input.text);
    }

    [Fact]
    public void AnEmptyPresetOrAClosedConsoleRunsNothing()
    {
        Host.m_input.text = "typed";
        // The plug-in is expected to run nothing for a key whose preset is empty.
        Assert.Empty(Press(KeyCode.Keypad4));
        Assert.Empty(Press(KeyCode.Keypad9, consoleOpen: false));
        Assert.Equal("typed", Host.m_input.text);
    }

    [Fact]
    public void FcpasteRunsEachClipboardLine()
    {
        // By the expected output, the blank line and the line starting with # are not run, which
        // leaves a count of 2.
        GUIUtility.systemCopyBuffer = "say a\r\n\r\n# note\r\nsay b\r\n";
        Assert.Equal(new[] { "> fcpaste", "> say a", "> say b", "fcpaste: выполнено команд 2" }, Submit("fcpaste"));
    }

    [Fact]
    public void FcpasteWithAnEmptyClipboardSaysSo()
    {
        GUIUtility.systemCopyBuffer = "";
        Assert.Equal(new[] { "> fcpaste", "Буфер обмена пуст" }, Submit("fcpaste"));
    }

    [Fact]
    public void MultiLineInputRunsLineByLineAndClearsTheInput()
    {
        Assert.Equal(new[] { "> say a", "> say b" }, Submit("say a\nsay b"));
        Assert.Equal("", Host.m_input.text);
    }

    [Fact]
    public void SingleLinesAndMultiLineWithPasteOffGoToTheGameUnchanged()
    {
        // A single line goes to the game as typed, so a leading # does not skip it here.
        Assert.Equal(new[] { "> # not skipped" }, Submit("# not skipped"));
        // The setting is a shared static, so the finally block restores it even when the assertion
        // fails.
        FrostConsolePlugin.PasteMultiLine.Value = false;
        try { Assert.Equal(new[] { "> say a\nsay b" }, Submit("say a\nsay b")); }
        finally { FrostConsolePlugin.PasteMultiLine.Value = true; }
    }
}
