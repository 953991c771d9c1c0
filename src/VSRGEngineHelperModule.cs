using System;

namespace Celeste.Mod.VSRGEngineHelper;

/// <summary>
/// The module the host loads: it holds the settings that the stage reads.
/// </summary>
public class VSRGEngineHelperModule : EverestModule
{
	public static VSRGEngineHelperModule Instance { get; private set; }

	public override Type SettingsType => typeof(VSRGEngineHelperModuleSettings);
	public static VSRGEngineHelperModuleSettings Settings => (VSRGEngineHelperModuleSettings)Instance._Settings;

	public VSRGEngineHelperModule()
	{
		Instance = this;
	}

	public override void Load()
	{
	}

	public override void Unload()
	{
	}
}
