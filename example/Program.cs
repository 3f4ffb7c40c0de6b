// The host: plays the plug-in loader and the game so that FrostConsole can be run and tried here.
// A line naming a key (Keypad1..Keypad9) presses it for one frame; any other line is typed into the
// console, "\n" standing for a line break, and submitted.
using System;
using System.IO;
using System.Reflection;
using FrostConsole;
using UnityEngine;

Console.instance = new Console();
Console.Visible = true;
var plugin = new FrostConsolePlugin();
Call("Awake");
if (args.Length > 0) GUIUtility.systemCopyBuffer = File.ReadAllText(args[0]);

string line;
while ((line = System.Console.ReadLine()) != null)
{
    if (Enum.IsDefined(typeof(KeyCode), line))
    {
        Input.Pressed = Enum.Parse<KeyCode>(line);
        Call("Update");
        Input.Pressed = null;
    }
    else
    {
        Console.instance.m_input.text = line.Replace("\\n", "\n");
        Console.instance.InputText();
    }
}

void Call(string method) =>
    typeof(FrostConsolePlugin).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, null);
