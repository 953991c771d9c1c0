// Stand-in for the host game's API (Celeste): the members the mod calls and what the host needs to run it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Celeste.Mod;
using FMOD.Studio;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Monocle;

namespace Celeste;

public class EntityData
{
	public string Name;
	public Vector2 Position;
	public Dictionary<string, object> Values = [];

	public string Attr(string key, string defaultValue = "") => Values.TryGetValue(key, out object value) ? value.ToString() : defaultValue;
	public int Int(string key, int defaultValue = 0) => Values.TryGetValue(key, out object value) ? Convert.ToInt32(value) : defaultValue;
	public bool Bool(string key, bool defaultValue = false) => Values.TryGetValue(key, out object value) ? Convert.ToBoolean(value) : defaultValue;
}

public class LevelData
{
	public Vector2 Spawn;
	public bool HasCassetteBlocks;
	public List<EntityData> Entities = [];
}

public class AudioState
{
	public string Music;
	public void Apply() => Celeste.Audio.SetMusic(Music);
}

public class Session(LevelData levelData)
{
	public LevelData LevelData = levelData;
	public HashSet<string> Flags = [];
	public AudioState Audio = new();

	public bool GetFlag(string flag) => Flags.Contains(flag);
}

/// <summary>Builds the Level from the session's room: the player, the beat manager, and each entity a loaded mod names.</summary>
public class LevelLoader(Session session) : Scene
{
	public override void Begin()
	{
		Level level = new() { Session = session };
		level.Add(new Player(session.LevelData.Spawn));
		if (session.LevelData.HasCassetteBlocks) level.Add(new CassetteBlockManager());
		// Each listed entity is built at once with a zero offset; a name no loaded mod registered
		// is skipped without error.
		foreach (EntityData data in session.LevelData.Entities)
			if (Everest.EntityTypes.TryGetValue(data.Name, out Type type)) level.Add((Entity)Activator.CreateInstance(type, data, Vector2.Zero));
		Engine.Scene = level;
	}
}

public class Level : Scene
{
	public Session Session;
	public Camera Camera = new();
	public ParticleSystem ParticlesBG = new();
	public bool PauseLock;

	/// <summary>
	/// Shake does nothing in this stub, while the game shakes the camera for the given time.
	/// </summary>
	public void Shake(float time = 0.3f) { }

	public override void Render()
	{
		Draw.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null,
			Matrix.CreateTranslation(-Camera.Position.X, -Camera.Position.Y, 0) * Matrix.CreateScale(6) * Engine.ScreenMatrix);
		foreach (Entity entity in Entities.OrderByDescending(entity => entity.Depth))
			entity.Render();
		Draw.SpriteBatch.End();
		base.Render();
	}
}

/// <summary>The player stands still: the stand-in has no physics.</summary>
public class Player : Entity
{
	public const int StNormal = 0, StDummy = 11;
	public StateMachine StateMachine = new();
	public Vector2 Speed;
	public bool Dead;

	public Player(Vector2 position) : base(position) => Collider = new Hitbox(8, 11, -4, -11);

	/// <summary>
	/// Die here only marks the player dead and keeps them in the scene; the game's Die removes the
	/// player and starts the death sequence.
	/// </summary>
	public void Die(Vector2 direction, bool evenIfInvincible = false, bool registerDeathInStats = true) => Dead = true;

	public void Bounce(float fromY)
	{
		Position.Y = fromY;
		Speed.Y = -140f;
	}

	public override void Render() => Draw.Rect(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height, Dead ? Color.Gray : Color.Red);
}

public class PlayerCollider(Action<Player> onCollide) : Component
{
	public override void Update()
	{
		Player player = Entity.Scene.Tracker.GetEntity<Player>();
		if (player != null && player.Bounds.Intersects(Entity.Bounds)) onCollide(player);
	}
}

public class TalkComponent(Rectangle bounds, Vector2 drawAt, Action<Player> onTalk) : Component
{
	public bool PlayerMustBeFacing = true;

	public override void Update()
	{
		Player player = Entity.Scene.Tracker.GetEntity<Player>();
		if (player != null && Input.Talk.Pressed && player.Bounds.Intersects(new Rectangle(bounds.Location + Entity.Position.ToPoint(), bounds.Size))) onTalk(player);
	}
}

/// <summary>Counts beats, six a second; Finish ends it.</summary>
public class CassetteBlockManager : Entity
{
	private int beatIndex;
	private int beatsPerTick = 4;
	private int ticksPerSwap = 2;
	private float time;

	public override void Update() => beatIndex = (int)((time += Engine.DeltaTime) * 6f + 0.001f);

	public void Finish() => RemoveSelf();
}

public static class Tags
{
	public const int PauseUpdate = 1, TransitionUpdate = 2;
}

public enum RumbleStrength { Light }

public enum RumbleLength { Short }

public static class Input
{
	/// <summary>
	/// These are fixed keyboard keys in this stub; in the game they are player-rebindable bindings
	/// that also read a gamepad.
	/// </summary>
	public static readonly VirtualButton ESC = new(Keys.Escape), Pause = new(Keys.Enter), Talk = new(Keys.X),
		MenuUp = new(Keys.Up), MenuDown = new(Keys.Down), MenuConfirm = new(Keys.C, Keys.Enter), MenuCancel = new(Keys.X);

	/// <summary>
	/// Rumble does nothing here, while the game rumbles the gamepad.
	/// </summary>
	public static void Rumble(RumbleStrength strength, RumbleLength length) { }
}

public static class GFX
{
	public static Atlas Game, Gui;
}

/// <summary>The mod's dialog lines, "key= text".</summary>
public static class Dialog
{
	public static readonly Dictionary<string, string> Lines = new(StringComparer.OrdinalIgnoreCase);

	public static string Clean(string name) => Lines[name];
}

/// <summary>Draws text in DejaVu Sans and keeps the strings drawn in the last frame.</summary>
public static class ActiveFont
{
	public static readonly List<string> Drawn = [];
	private static SpriteFontBase font;

	public static void DrawEdgeOutline(string text, Vector2 position, Vector2 justify, Vector2 scale, Color color, float edgeDepth, Color edgeColor, float stroke = 0, Color strokeColor = default)
	{
		if (font == null)
		{
			FontSystem fonts = new();
			fonts.AddFont(File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf"));
			font = fonts.GetFont(64);
		}
		Drawn.Add(text);
		Vector2 origin = font.MeasureString(text) * justify;
		font.DrawText(Draw.SpriteBatch, text, position + new Vector2(0, edgeDepth), edgeColor, origin: origin, scale: scale);
		font.DrawText(Draw.SpriteBatch, text, position, color, origin: origin, scale: scale);
	}
}

/// <summary>A list of items with a selection: up and down move it, confirm presses it; cancel, Esc and Pause call back.</summary>
public class TextMenu : Entity, IEnumerable<TextMenu.Item>
{
	public class Item(string text, bool selectable)
	{
		public string Text = text;
		public bool Selectable = selectable;
		public Action OnPressed;
	}

	public class Header(string title) : Item(title, false);

	public class Button(string label) : Item(label, true)
	{
		public Button Pressed(Action action)
		{
			OnPressed = action;
			return this;
		}
	}

	public Action OnCancel, OnESC, OnPause;
	private readonly List<Item> items = [];
	private int selection = -1;

	public void Add(Item item)
	{
		items.Add(item);
		if (selection < 0 && item.Selectable) selection = items.Count - 1;
	}

	public override void Update()
	{
		if (Input.MenuDown.Pressed || Input.MenuUp.Pressed)
		{
			int step = Input.MenuDown.Pressed ? 1 : -1;
			do selection = (selection + step + items.Count) % items.Count; while (!items[selection].Selectable);
		}
		else if (Input.MenuConfirm.Pressed) items[selection].OnPressed?.Invoke();
		else if (Input.MenuCancel.Pressed) OnCancel?.Invoke();
		else if (Input.ESC.Pressed) OnESC?.Invoke();
		else if (Input.Pause.Pressed) OnPause?.Invoke();
	}

	public override void Render()
	{
		for (int i = 0; i < items.Count; i++)
			ActiveFont.DrawEdgeOutline(items[i].Text, new Vector2(960f, 540f + (i - items.Count / 2f) * 90f), Vector2.One / 2, Vector2.One, i == selection ? Color.Yellow : Color.White, 2, Color.Black);
	}

	public IEnumerator<Item> GetEnumerator() => items.GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

/// <summary>Adds itself to the scene it is given, fades over half a second, then calls back.</summary>
public class ScreenWipe : Renderer
{
	private readonly bool wipeIn;
	private readonly Action onComplete;
	private float percent;

	public ScreenWipe(Scene scene, bool wipeIn, Action onComplete)
	{
		this.wipeIn = wipeIn;
		this.onComplete = onComplete;
		scene.RendererList.Add(this);
	}

	public override void Update(Scene scene)
	{
		if ((percent = Calc.Approach(percent, 1f, Engine.DeltaTime * 2f)) < 1f) return;
		scene.RendererList.Remove(this);
		onComplete?.Invoke();
	}

	public override void Render(Scene scene)
	{
		Draw.SpriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, Engine.ScreenMatrix);
		Draw.Rect(0, 0, 1920, 1080, Color.Black * (wipeIn ? 1f - percent : percent));
		Draw.SpriteBatch.End();
	}
}

public class FadeWipe(Scene scene, bool wipeIn, Action onComplete = null) : ScreenWipe(scene, wipeIn, onComplete);

public class SpotlightWipe(Scene scene, bool wipeIn, Action onComplete = null) : ScreenWipe(scene, wipeIn, onComplete)
{
	public static Vector2 FocusPoint;
}

/// <summary>
/// Events exist once the host has given their length in EventLengths; an unknown one plays nothing (null). A playing
/// event's timeline moves on with frame time unless PauseGameplaySfx; at its end it is released. No sound is output.
/// </summary>
public static class Audio
{
	public static readonly Dictionary<string, int> EventLengths = [];
	public static bool PauseGameplaySfx;
	private static readonly List<EventInstance> playing = [];
	private static EventInstance music;

	public static void Update()
	{
		if (!PauseGameplaySfx) playing.RemoveAll(instance => !instance.Advance(Engine.DeltaTime * 1000f));
	}

	public static EventInstance Play(string path)
	{
		if (path == null || !EventLengths.TryGetValue(path, out int length)) return null;
		EventInstance instance = new(length);
		playing.Add(instance);
		return instance;
	}

	public static void Stop(EventInstance instance)
	{
		instance?.Release();
		playing.Remove(instance);
	}

	public static void SetMusic(string path)
	{
		Stop(music);
		music = Play(path);
	}

	/// <summary>
	/// SetAmbience and BusStopAll are empty here, so ambience changes and bus stops have no effect,
	/// unlike in the game.
	/// </summary>
	public static void SetAmbience(string path) { }
	public static void BusStopAll(string bus) { }
	public static EventInstance CreateSnapshot(string path) => Play(path);
	public static void ReleaseSnapshot(EventInstance snapshot) => Stop(snapshot);
}
