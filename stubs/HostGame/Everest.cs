// Stand-in for the host game's API (its mod loader): registers a module with its settings, entities, art and dialog.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework.Input;
using Monocle;
using YamlDotNet.Serialization;

namespace Celeste.Mod;

public class EverestModuleMetadata
{
	public string Name;
	public string PathDirectory;
}

public class EverestModuleSettings;

public abstract class EverestModule
{
	public EverestModuleMetadata Metadata;
	public EverestModuleSettings _Settings;
	public abstract Type SettingsType { get; }

	public abstract void Load();
	public abstract void Unload();

	/// <summary>Reads the host's save file Saves/modsettings-NAME.celeste (YAML) where there is one, else the defaults.</summary>
	public void LoadSettings()
	{
		string path = Path.Combine("Saves", $"modsettings-{Metadata.Name}.celeste");
		_Settings = (EverestModuleSettings)(File.Exists(path)
			? new DeserializerBuilder().IgnoreUnmatchedProperties().Build().Deserialize(File.ReadAllText(path), SettingsType)
			: Activator.CreateInstance(SettingsType));
	}
}

public class ButtonBinding(params Keys[] keys)
{
	public VirtualButton Button = new(keys);
}

public static class Everest
{
	public static readonly Dictionary<string, Type> EntityTypes = [];

	/// <summary>The mod's folder is the nearest one above the program that holds everest.yaml.</summary>
	public static void Register(EverestModule module)
	{
		string directory = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(directory, "everest.yaml")))
			directory = Path.GetDirectoryName(directory.TrimEnd('/'));
		var manifest = new Deserializer().Deserialize<List<Dictionary<string, object>>>(File.ReadAllText(Path.Combine(directory, "everest.yaml")));
		module.Metadata = new EverestModuleMetadata { Name = (string)manifest[0]["Name"], PathDirectory = directory };
		module.LoadSettings();
		module.Load();
		foreach (Type type in module.GetType().Assembly.GetTypes())
			foreach (CustomEntityAttribute attribute in type.GetCustomAttributes<CustomEntityAttribute>())
				foreach (string id in attribute.IDs)
					EntityTypes[id] = type;
		GFX.Game = Atlas.FromDirectory(Path.Combine(directory, "Graphics/Atlases/Gameplay"));
		GFX.Gui = Atlas.FromDirectory(Path.Combine(directory, "Graphics/Atlases/Gui"));
		// Only one-line "key=value" entries from English.txt are read here, each trimmed; the
		// game's own dialog files can carry a value on across the following lines.
		foreach (string line in File.ReadLines(Path.Combine(directory, "Dialog/English.txt")))
			if (line.IndexOf('=') is > 0 and int equals && !line.StartsWith('#'))
				Dialog.Lines[line[..equals].Trim()] = line[(equals + 1)..].Trim();
	}
}
