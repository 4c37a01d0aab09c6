/*
 * Stand-in for BepInEx, the mod loader: only what the plug-in and the host's part call. Loading a
 * plug-in creates it, lists it in Chainloader.PluginInfos and calls its Awake as Unity does. The
 * config file is kept for real at <the program's folder>/BepInEx/config/<GUID>.cfg.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        /// <summary>
        /// The version argument is ignored in this stub, unlike BepInEx, whose attribute keeps it
        /// as a Version.
        /// </summary>
        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
            Name = name;
        }

        public string GUID { get; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        /// <summary>
        /// Both arguments are dropped in this stub, unlike BepInEx, which keeps the GUID and the
        /// flags.
        /// </summary>
        public BepInDependency(string guid, DependencyFlags flags)
        {
        }
    }

    public sealed class PluginInfo(BaseUnityPlugin instance, string location)
    {
        public BaseUnityPlugin Instance { get; } = instance;
        public string Location { get; } = location;
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var plugin = GetType().GetCustomAttribute<BepInPlugin>()!;
            Logger = new ManualLogSource(plugin.Name);
            Config = new ConfigFile(Path.Combine(AppContext.BaseDirectory, "BepInEx", "config", plugin.GUID + ".cfg"));
            Info = new PluginInfo(this, GetType().Assembly.Location);
        }

        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
        public PluginInfo Info { get; }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = [];

        /// <summary>The host's part: creates the plug-in, lists it and calls its Awake.</summary>
        public static void Load(Type type)
        {
            var plugin = (BaseUnityPlugin)Activator.CreateInstance(type)!;
            PluginInfos[type.GetCustomAttribute<BepInPlugin>()!.GUID] = plugin.Info;
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                ?.Invoke(plugin, null);
        }
    }
}

namespace BepInEx.Configuration
{
    public sealed class ConfigFile
    {
        private readonly string path;
        private readonly Dictionary<(string, string), string> saved;
        private readonly List<(string Section, string Key, string Description, Func<object> Value)> entries = [];

        public ConfigFile(string path)
        {
            this.path = path;
            saved = Read();
        }

        /// <summary>The value saved under the key, else the default; the file is then written.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            // Binding the same section and key again adds a second entry in this stub, where
            // BepInEx hands back the existing one.
            var text = saved.GetValueOrDefault((section, key));
            var value = text == null ? defaultValue : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            var entry = new ConfigEntry<T>(this, value);
            entries.Add((section, key, description, () => entry.Value!));
            Save();
            return entry;
        }

        /// <summary>The values saved in the file, by section and key.</summary>
        private Dictionary<(string, string), string> Read()
        {
            var values = new Dictionary<(string, string), string>();
            var section = "";
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : [])
            {
                var text = line.Trim();
                if (text.StartsWith('[') && text.EndsWith(']'))
                {
                    section = text[1..^1];
                }
                else if (!text.StartsWith('#') && text.Split('=', 2) is [var key, var value])
                {
                    values[(section, key.Trim())] = value.Trim();
                }
            }

            return values;
        }

        internal void Save()
        {
            var lines = new List<string>();
            foreach (var group in entries.GroupBy(entry => entry.Section))
            {
                lines.Add($"[{group.Key}]");
                foreach (var entry in group)
                {
                    lines.AddRange(["", $"## {entry.Description}", $"{entry.Key} = {Convert.ToString(entry.Value(), CultureInfo.InvariantCulture)}"]);
                }

                lines.Add("");
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllLines(path, lines);
        }
    }

    public sealed class ConfigEntry<T>
    {
        private readonly ConfigFile file;
        private T value;

        internal ConfigEntry(ConfigFile file, T value)
        {
            this.file = file;
            this.value = value;
        }

        /// <summary>Setting it writes the config file.</summary>
        public T Value
        {
            get => value;
            // Setting always saves and raises no SettingChanged event in this stub, whereas
            // BepInEx skips an unchanged value and raises the event.
            set
            {
                this.value = value;
                file.Save();
            }
        }
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource(string sourceName)
    {
        public void LogInfo(object data) => Log("Info", data);
        public void LogDebug(object data) => Log("Debug", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);

        private void Log(string level, object data) => Console.WriteLine($"[{level}: {sourceName}] {data}");
    }
}
