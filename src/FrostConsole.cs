/*
 * Adds two ways to run several Valheim console commands at once: keypad presets read from the
 * BepInEx config, and multi-line input that is split into single commands. Awake binds the config
 * entries, creates the fcpaste command and applies the Harmony patch. Update polls the keypad
 * while the console is visible. Update, fcpaste and the InputText prefix all send their text
 * through RunLines, which runs it line by line. ClearInput then empties the console's input field
 * through reflection.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace FrostConsole;

// FrostConsole — лёгкий мод-помощник для встроенной (dev) консоли Valheim.
//   1) Пресеты команд по нумпаду: при открытой консоли Num1..Num9 сразу
//      выполняют настроенный набор команд. Все пресеты задаются в конфиге
//      BepInEx; команды в пресете разделяются символом «|».
//   2) Патч InputText перехватывает ввод, содержащий перенос строки, и
//      выполняет каждую строку как отдельную команду. Команда fcpaste читает
//      буфер обмена целиком.
[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public class FrostConsolePlugin : BaseUnityPlugin
{
    public const string PluginGuid = "frost.frostconsole";
    public const string PluginName = "FrostConsole";
    public const string PluginVersion = "1.0.0";

    /// <summary>
    /// Assigned in Awake and used by Update to log how many commands a preset ran.
    /// </summary>
    internal static BepInEx.Logging.ManualLogSource Log;

    /// <summary>
    /// Num1 to Num9 are read only through GetPreset, which maps a keypad number to one of these
    /// entries.
    /// </summary>
    internal static ConfigEntry<string> Num1;
    internal static ConfigEntry<string> Num2;
    internal static ConfigEntry<string> Num3;
    internal static ConfigEntry<string> Num4;
    internal static ConfigEntry<string> Num5;
    internal static ConfigEntry<string> Num6;
    internal static ConfigEntry<string> Num7;
    internal static ConfigEntry<string> Num8;
    internal static ConfigEntry<string> Num9;
    /// <summary>
    /// Read by the InputText prefix on every submit; when false, the prefix always lets the
    /// original method run.
    /// </summary>
    internal static ConfigEntry<bool> PasteMultiLine;

    private Harmony _harmony;

    private void Awake()
    {
        Log = Logger;

        Num1 = BindPreset(Config, "Num1", "devcommands", "devcommands");
        Num2 = BindPreset(Config, "Num2", "spawn GreydwarfEye 10", "spawn GreydwarfEye 10");
        Num3 = BindPreset(Config, "Num3", "", "Команда для Num3 (пусто = не задана)");
        Num4 = BindPreset(Config, "Num4", "", "Команда для Num4");
        Num5 = BindPreset(Config, "Num5", "", "Команда для Num5");
        Num6 = BindPreset(Config, "Num6", "", "Команда для Num6");
        Num7 = BindPreset(Config, "Num7", "", "Команда для Num7");
        Num8 = BindPreset(Config, "Num8", "", "Команда для Num8");
        Num9 = BindPreset(Config, "Num9", "spawn HardAntler 1 | spawn GreydwarfEye 10 | spawn Flint 3 | spawn Raspberry 1", "Компоненты компаса странника (несколько команд через |)");
        PasteMultiLine = Config.Bind("General", "PasteMultiLine", true, "Многострочный текст, отправленный из консоли, выполняется построчно");

        // команда для выполнения всех строк из буфера обмена
        new Terminal.ConsoleCommand("fcpaste", "выполнить все строки из буфера обмена как команды", (Terminal.ConsoleEventArgs args) =>
        {
            // Whitespace-only or empty clipboard text prints a message and runs nothing; otherwise
            // the printed count is whatever RunLines returns.
            string buffer = GUIUtility.systemCopyBuffer;
            if (string.IsNullOrWhiteSpace(buffer))
            {
                args.Context.AddString("Буфер обмена пуст");
                return;
            }
            int ran = RunLines(args.Context, buffer);
            args.Context.AddString($"fcpaste: выполнено команд {ran}");
        });

        // Patching happens after every Bind call, so the prefix's PasteMultiLine.Value read never
        // meets an unassigned entry.
        _harmony = new Harmony(PluginGuid);
        _harmony.PatchAll();
        Logger.LogInfo(PluginName + " " + PluginVersion + " загружен");
    }

    private static ConfigEntry<string> BindPreset(ConfigFile config, string key, string def, string desc)
    {
        return config.Bind("Presets", key, def, desc + ". Несколько команд — через |. Работает только при открытой консоли, NumLock включён");
    }

    private void Update()
    {
        // The Unity object bool check covers a missing or destroyed console; presets do nothing
        // while it is hidden.
        if (!Console.instance || !Console.IsVisible()) return;
        for (int n = 1; n <= 9; n++)
        {
            // клавиши нумпада Keypad1..Keypad9
            if (Input.GetKeyDown(KeyCode.Keypad0 + n))
            {
                string preset = GetPreset(n);
                // Empty presets, including GetPreset's fallback for numbers outside 1 to 9, are
                // skipped without logging or clearing input.
                if (string.IsNullOrWhiteSpace(preset)) continue;
                // пресет из конфига приходит с | вместо переносов, остальное — обычная логика
                int ran = RunLines(Console.instance, preset.Replace('|', '\n'));
                // The default Num9 preset has four parts separated by |, so it becomes four lines,
                // and after trimming it logs a count of 4.
                Log.LogInfo($"Пресет Num{n}: выполнено команд {ran}");
                ClearInput(Console.instance);
            }
        }
    }

    /// <summary>
    /// The default branch is never reached from Update, which only passes 1 to 9.
    /// </summary>
    private static string GetPreset(int num) => num switch
    {
        1 => Num1.Value, 2 => Num2.Value, 3 => Num3.Value, 4 => Num4.Value,
        5 => Num5.Value, 6 => Num6.Value, 7 => Num7.Value, 8 => Num8.Value, 9 => Num9.Value,
        _ => ""
    };

    // выполняет каждую строку отдельно, пустые строки и комментарии (#) пропускаются
    internal static int RunLines(Terminal context, string text)
    {
        int ran = 0;
        // Only '\n' splits lines; with "\r\n" text, Trim below removes the leftover '\r' from each
        // line.
        foreach (string raw in text.Split('\n'))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            // The count grows for every line that is handed to TryRunCommand, whatever the command
            // does, so it counts attempts.
            context.TryRunCommand(line, false, false);
            ran++;
        }
        return ran;
    }

    // очищает поле ввода консоли через приватное поле m_input
    internal static void ClearInput(Terminal console)
    {
        try
        {
            // If the field or its text property cannot be found, the null-conditional calls do
            // nothing; any reflection exception is swallowed.
            object input = AccessTools.Field(typeof(Terminal), "m_input")?.GetValue(console);
            AccessTools.Property(input?.GetType(), "text")?.SetValue(input, "");
        }
        catch { }
    }
}

// перехватываем выполнение консоли, когда в ней есть несколько строк
[HarmonyPatch(typeof(Terminal), "InputText")]
internal static class Terminal_InputText_Patch
{
    private static bool Prefix(Terminal __instance)
    {
        if (!FrostConsolePlugin.PasteMultiLine.Value) return true;
        try
        {
            object input = AccessTools.Field(typeof(Terminal), "m_input")?.GetValue(__instance);
            string text = AccessTools.Property(input?.GetType(), "text")?.GetValue(input) as string;
            // Single-line input, empty input or an unreadable field returns true, so the game's
            // own InputText handles it.
            if (string.IsNullOrEmpty(text) || !text.Contains("\n")) return true;
            FrostConsolePlugin.RunLines(__instance, text);
            FrostConsolePlugin.ClearInput(__instance);
            // Returning false skips the original InputText, so the joined text is never run as one
            // command; any exception above falls back to the original.
            return false;
        }
        catch { return true; }
    }
}
