// Stand-in for the host game's API (its Monocle engine): the members the mod calls and what the host needs to run it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Celeste;
using Celeste.Mod;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Monocle;

/// <summary>
/// One frame is input, audio, scene update, scene swap, then render; the game loop runs it and tests step it.
/// </summary>
public class Engine : Game
{
	public static Engine Instance { get; private set; }
	/// <summary>
	/// A fixed scale from the 1920x1080 screen to the 1280x720 window, where Monocle recomputes the
	/// matrix whenever the window size changes.
	/// </summary>
	public static Matrix ScreenMatrix = Matrix.CreateScale(1280 / 1920f);
	/// <summary>
	/// DeltaTime here is always the fixed target frame length, while Monocle measures the real
	/// elapsed time and scales it by its time rates.
	/// </summary>
	public static float DeltaTime => (float)Instance.TargetElapsedTime.TotalSeconds;
	private static Scene scene, nextScene;
	public static Scene Scene { get => scene; set => nextScene = value; }
	private readonly EverestModule[] modules;

	public Engine(params EverestModule[] modules)
	{
		Instance = this;
		this.modules = modules;
		new GraphicsDeviceManager(this) { PreferredBackBufferWidth = 1280, PreferredBackBufferHeight = 720 };
	}

	protected override void LoadContent()
	{
		Monocle.Draw.SpriteBatch = new SpriteBatch(GraphicsDevice);
		foreach (EverestModule module in modules)
			Everest.Register(module);
	}

	protected override void Update(GameTime gameTime) => Frame();

	public void Frame()
	{
		MInput.Update();
		Audio.Update();
		scene?.Update();
		if (nextScene != null)
		{
			scene?.End();
			scene = nextScene;
			nextScene = null;
			scene.Begin();
		}
		ActiveFont.Drawn.Clear();
		GraphicsDevice.Clear(Color.Black);
		scene?.Render();
	}
}

public class Scene
{
	public readonly List<Entity> Entities = [];
	public readonly RendererList RendererList = [];
	public readonly Tracker Tracker;

	public Scene() => Tracker = new Tracker(this);
	public virtual void Begin() { }
	public virtual void End() { }

	public virtual void Update()
	{
		// Every entity is updated here, while Monocle skips entities that are not active.
		foreach (Entity entity in Entities.ToArray())
			if (entity.Scene == this) entity.Update();
		foreach (Renderer renderer in RendererList.ToArray())
			renderer.Update(this);
	}

	public virtual void Render()
	{
		foreach (Renderer renderer in RendererList.ToArray())
			renderer.Render(this);
	}

	/// <summary>
	/// Add and Remove take effect at once in this stub, while Monocle queues them and applies them
	/// when the scene next updates its lists.
	/// </summary>
	public void Add(Entity entity)
	{
		Entities.Add(entity);
		entity.Scene = this;
	}

	public void Remove(Entity entity)
	{
		Entities.Remove(entity);
		entity.Scene = null;
	}
}

public class Tracker(Scene scene)
{
	public T GetEntity<T>() where T : Entity => scene.Entities.OfType<T>().FirstOrDefault();
}

public class TrackedAttribute(bool inherited = false) : Attribute;

public abstract class Renderer
{
	public virtual void Update(Scene scene) { }
	public virtual void Render(Scene scene) { }
}

public class RendererList : List<Renderer>
{
	/// <summary>Renderers join the list as they are added, so there is nothing left to move in.</summary>
	public void UpdateLists() { }
}

public class Entity
{
	public Vector2 Position;
	public Scene Scene { get; internal set; }
	public int Depth;
	public int Tag;
	public Hitbox Collider;
	private readonly List<Component> components = [];

	public Entity() { }
	public Entity(Vector2 position) => Position = position;

	public float Y => Position.Y;
	public Rectangle Bounds => new(Collider.Box.Location + Position.ToPoint(), Collider.Box.Size);
	public Vector2 Center => Bounds.Center.ToVector2();

	public void AddTag(int tag) => Tag |= tag;
	public void RemoveSelf() => Scene?.Remove(this);

	public void Add(Component component)
	{
		components.Add(component);
		component.Entity = this;
	}

	public void Remove(Component component) => components.Remove(component);

	public virtual void Update()
	{
		foreach (Component component in components.ToArray())
			if (Scene != null) component.Update();
	}

	public virtual void Render() { }
}

public class Hitbox(float width, float height, float x, float y)
{
	public Rectangle Box = new((int)x, (int)y, (int)width, (int)height);
}

public class Component
{
	public Entity Entity;
	public virtual void Update() { }
	public void RemoveSelf() => Entity.Remove(this);
}

/// <summary>Runs a routine a step a frame; a float yielded waits that many seconds, null one frame.</summary>
public class Coroutine(IEnumerator routine, bool removeOnComplete = true) : Component
{
	private float wait;
	private bool finished;

	/// <summary>
	/// Only float and null yields are handled here; Monocle's Coroutine also runs a yielded
	/// IEnumerator to its end as a nested routine before going on.
	/// </summary>
	public override void Update()
	{
		if (finished || (wait -= Engine.DeltaTime) > 0f) return;
		if (!routine.MoveNext())
		{
			finished = true;
			if (removeOnComplete) RemoveSelf();
		}
		else if (routine.Current is float seconds) wait = seconds;
	}
}

public class StateMachine
{
	public int State;
}

public class Camera
{
	public Vector2 Position;
}

public static class Calc
{
	public static Color HexToColor(string hex) => new(Convert.ToInt32(hex[..2], 16), Convert.ToInt32(hex[2..4], 16), Convert.ToInt32(hex[4..], 16));

	public static float Approach(float value, float target, float maxMove) =>
		value > target ? Math.Max(value - maxMove, target) : Math.Min(value + maxMove, target);

	public static Vector2 SafeNormalize(this Vector2 vector) => vector == Vector2.Zero ? vector : Vector2.Normalize(vector);
}

public static class Draw
{
	public static SpriteBatch SpriteBatch;
	private static Texture2D pixel;

	public static void Rect(float x, float y, float width, float height, Color color) => Line(x, y + height / 2, x + width, y + height / 2, color, height);

	public static void Line(float x1, float y1, float x2, float y2, Color color, float thickness)
	{
		if (pixel == null)
		{
			pixel = new Texture2D(SpriteBatch.GraphicsDevice, 1, 1);
			pixel.SetData([Color.White]);
		}
		Vector2 from = new(x1, y1), to = new(x2, y2);
		SpriteBatch.Draw(pixel, from, null, color, MathF.Atan2(y2 - y1, x2 - x1), new Vector2(0f, 0.5f), new Vector2(Vector2.Distance(from, to), thickness), SpriteEffects.None, 0);
	}
}

public class VirtualTexture(Texture2D texture)
{
	public Texture2D Texture_Safe = texture;
}

public class MTexture(Texture2D texture)
{
	public VirtualTexture Texture = new(texture);

	public void Draw(Vector2 position, Vector2 origin = default, Color? color = null) =>
		Monocle.Draw.SpriteBatch.Draw(Texture.Texture_Safe, position, null, color ?? Color.White, 0, origin, 1, SpriteEffects.None, 0);
}

/// <summary>The PNGs below a folder, keyed by their path without the extension; a missing key throws.</summary>
public class Atlas : Dictionary<string, MTexture>
{
	public static Atlas FromDirectory(string path)
	{
		Atlas atlas = [];
		foreach (string file in Directory.EnumerateFiles(path, "*.png", SearchOption.AllDirectories))
			atlas[Path.ChangeExtension(Path.GetRelativePath(path, file), null).Replace('\\', '/')] = new MTexture(Texture2D.FromFile(Engine.Instance.GraphicsDevice, file));
		return atlas;
	}
}

public class VirtualRenderTarget(RenderTarget2D target)
{
	public void Dispose() => target.Dispose();
}

public static class VirtualContent
{
	public static VirtualRenderTarget CreateRenderTarget(string name, int width, int height) =>
		new(new RenderTarget2D(Engine.Instance.GraphicsDevice, width, height));
}

/// <summary>The keyboard this frame and the last; tests hold keys in Held.</summary>
public static class MInput
{
	public static readonly HashSet<Keys> Held = [];
	internal static KeyboardState Current, Previous;
	internal static int Frame;

	public static void Update()
	{
		Previous = Current;
		Current = new KeyboardState(Keyboard.GetState().GetPressedKeys().Concat(Held).ToArray());
		Frame++;
	}
}

public class VirtualButton(params Keys[] keys)
{
	private int consumedFrame = -1;

	public bool Check => keys.Any(MInput.Current.IsKeyDown);
	public bool Pressed => consumedFrame != MInput.Frame && keys.Any(key => MInput.Current.IsKeyDown(key) && MInput.Previous.IsKeyUp(key));
	public bool Released => keys.Any(key => MInput.Current.IsKeyUp(key) && MInput.Previous.IsKeyDown(key));

	public void ConsumeBuffer() => consumedFrame = MInput.Frame;
}

public class ParticleType
{
	public enum ColorModes { Blink }

	public Color Color, Color2;
	public ColorModes ColorMode;
	public float Size, SizeRange, SpeedMin, SpeedMax, LifeMin, LifeMax, DirectionRange, Direction, SpeedMultiplier;
}

/// <summary>The stand-in draws no particles.</summary>
public class ParticleSystem
{
	public void Emit(ParticleType type, int amount, Vector2 position, Vector2 positionRange) { }
}
