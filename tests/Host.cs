using System;
using System.IO;
using System.Linq;
using Celeste;
using Celeste.Mod.VSRGEngineHelper;
using Celeste.Mod.VSRGEngineHelper.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Monocle;

namespace VSRGEngineHelper.Tests;

/// <summary>
/// One engine for the whole run, made on first use. Tests step its frames and hold keys on the stand-in keyboard.
/// </summary>
public static class Host
{
	private static int frames;

	static Host()
	{
		// The length of the map object's default song, as the start gives it.
		Audio.EventLengths["event:/VSRGEngine/mononokes"] = 8000;
		new Engine(new VSRGEngineHelperModule()).RunOneFrame();
	}

	public static void Step(int count = 1)
	{
		for (int i = 0; i < count; i++, frames++)
			Engine.Instance.Frame();
	}

	/// <summary>
	/// Holds a key for one frame, then steps the frame that lets it go.
	/// </summary>
	public static void Press(Keys key)
	{
		MInput.Held.Add(key);
		Step();
		MInput.Held.Remove(key);
		Step();
	}

	public static void PressAt(Keys key, float songMs)
	{
		StepUntil(songMs);
		Press(key);
	}

	public static EntityData Data(string name, float x, float y, params (string Key, object Value)[] values) =>
		new() { Name = name, Position = new Vector2(x, y), Values = values.ToDictionary(value => value.Key, value => value.Value) };

	/// <summary>
	/// Builds a room the way the start does: the player at (160, 120), the beat manager and the given entities.
	/// </summary>
	public static Level Room(params EntityData[] entities)
	{
		// A test that failed in the pause menu may have left the events paused.
		Audio.PauseGameplaySfx = false;
		LevelData room = new() { Spawn = new Vector2(160f, 120f), HasCassetteBlocks = true };
		room.Entities.AddRange(entities);
		Engine.Scene = new LevelLoader(new Session(room));
		Step(2);
		return (Level)Engine.Scene;
	}

	/// <summary>
	/// Opens the stage from a room on a chart written for the test, with a song of the given length.
	/// </summary>
	public static Level Stage(string chart, int songMs = 8000)
	{
		Level level = Room();
		string path = Path.GetTempFileName();
		File.WriteAllText(path, chart);
		Audio.EventLengths["event:/test"] = songMs;
		Engine.Scene = new VSRGScene(level, "event:/test", path);
		Step();
		frames = 0;
		return level;
	}

	/// <summary>
	/// Steps the stage until its next frame is the one whose song time (the timeline less the stage's 155 ms) is
	/// nearest to songMs.
	/// </summary>
	public static void StepUntil(float songMs)
	{
		float frameMs = Engine.DeltaTime * 1000f;
		Step((int)MathF.Round((songMs + 155f) / frameMs) - 1 - frames);
	}

	/// <summary>
	/// The window's pixel where the last frame drew the given point of the 1920x1080 screen.
	/// </summary>
	public static Color Pixel(Vector2 screen)
	{
		Point at = Vector2.Transform(screen, Engine.ScreenMatrix).ToPoint();
		Color[] pixel = new Color[1];
		Engine.Instance.GraphicsDevice.GetBackBufferData(new Rectangle(at, new Point(1, 1)), pixel, 0, 1);
		return pixel[0];
	}

	/// <summary>
	/// What the last frame drew as text: the stage draws accuracy, combo and the last judgement.
	/// </summary>
	public static string[] Shown => ActiveFont.Drawn.ToArray();
}
