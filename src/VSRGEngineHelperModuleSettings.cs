using Microsoft.Xna.Framework.Input;

namespace Celeste.Mod.VSRGEngineHelper;

public class VSRGEngineHelperModuleSettings : EverestModuleSettings
{
	/// <summary>
	/// Draws the other skin's receptors and notes instead of the circle ones.
	/// </summary>
	public bool AltSkin { get; set; } = false;

	/// <summary>
	/// Frames per second while the stage is open.
	/// </summary>
	public int FrameRate { get; set; } = 60;

	/// <summary>
	/// Milliseconds added to the song time that presses are judged against.
	/// </summary>
	public int GlobalOffset { get; set; } = 0;

	/// <summary>
	/// Pixels the receptor line is moved down.
	/// </summary>
	public int ReceptorOffset { get; set; } = 0;

	public float ScrollSpeed { get; set; } = 1f;

	public static ButtonBinding LeftKey { get; set; } = new(Keys.Left);
	public static ButtonBinding DownKey { get; set; } = new(Keys.Down);
	public static ButtonBinding UpKey { get; set; } = new(Keys.Up);
	public static ButtonBinding RightKey { get; set; } = new(Keys.Right);
}
