// Stand-in for the game's developer console: a plain one, only what FrostConsole calls. Commands
// registered with ConsoleCommand run; any other command belongs to the game and is only echoed.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class Terminal : UnityEngine.MonoBehaviour
{
    public class InputField
    {
        public string text { get; set; } = "";
    }

    public delegate void ConsoleEvent(ConsoleEventArgs args);

    public class ConsoleEventArgs
    {
        public Terminal Context;
    }

    public class ConsoleCommand
    {
        internal static readonly Dictionary<string, ConsoleCommand> Commands = new();
        internal readonly ConsoleEvent Action;

        public ConsoleCommand(string command, string description, ConsoleEvent action)
        {
            Action = action;
            Commands[command] = this;
        }
    }

    public InputField m_input = new();

    // What the console shows.
    public readonly List<string> Output = new();

    public void AddString(string text)
    {
        Output.Add(text);
        System.Console.WriteLine(text);
    }

    public void TryRunCommand(string text, bool silentFail = false, bool skipAllowedCheck = false)
    {
        AddString("> " + text);
        if (ConsoleCommand.Commands.TryGetValue(text.Split(' ')[0], out ConsoleCommand command))
            command.Action(new ConsoleEventArgs { Context = this });
    }

    // The game's handling of a submitted line (Enter).
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InputText()
    {
        TryRunCommand(m_input.text);
        m_input.text = "";
    }
}

public class Console : Terminal
{
    public static Console instance;

    // Whether the console window is open, set by the host.
    public static bool Visible;

    public static bool IsVisible() => Visible;
}
