// Stand-in for the BepInEx plug-in loader: a small working replacement of the members that
// FrostConsole calls. The plug-in's logger and its config file are made from its BepInPlugin attribute.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version)
        {
            // This stub drops the version argument, unlike BepInEx, which keeps it as the Version
            // property.
            GUID = guid;
            Name = name;
        }

        public string GUID { get; }
        public string Name { get; }
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }

        protected ManualLogSource Logger { get; }
        protected ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string _name;

        public ManualLogSource(string name) => _name = name;

        public void LogInfo(object data) => System.Console.WriteLine($"[Info:{_name}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        /// <summary>
        /// In this stub, setting Value neither saves the file nor updates the bound line, unlike
        /// BepInEx, where a change writes the config by default.
        /// </summary>
        public T Value { get; set; }
    }

    // Keeps "Key = value" lines under "[Section]" headers, each with its description as a comment.
    public class ConfigFile
    {
        private readonly string _path;
        private readonly Dictionary<(string, string), string> _saved = new();
        private readonly List<(string Section, string Text)> _bound = new();

        public ConfigFile(string path)
        {
            _path = path;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line[1..^1];
                else if (!line.StartsWith("#") && eq > 0) _saved[(section, line[..eq].Trim())] = line[(eq + 1)..].Trim();
            }
        }

        /// <summary>
        /// Binding the same section and key twice here adds a second entry and a second line,
        /// unlike BepInEx, which returns the entry already bound.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            T value = _saved.TryGetValue((section, key), out string text)
                ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
            _bound.Add((section, $"## {description}\n{key} = {Convert.ToString(value, CultureInfo.InvariantCulture)}\n"));
            File.WriteAllLines(_path, _bound.GroupBy(e => e.Section)
                .Select(g => $"[{g.Key}]\n\n" + string.Join("\n", g.Select(e => e.Text))));
            return new ConfigEntry<T> { Value = value };
        }
    }
}
