using System.IO;
using System.Linq;
using Celeste;
using Celeste.Mod.VSRGEngineHelper.Entities;
using Celeste.Mod.VSRGEngineHelper.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Monocle;
using Xunit;

namespace VSRGEngineHelper.Tests;

public class MapTests
{
	/// <summary>
	/// The session flag that stops the drum spawning and freezes notes in place.
	/// </summary>
	private const string Flag = "wc2_jaunt_thehorrors";

	/// <summary>
	/// Steps frames until a note appears; Single then fails the test if two appear in the same
	/// frame.
	/// </summary>
	private static TaikoNote NextNote(Level level)
	{
		while (!level.Entities.OfType<TaikoNote>().Any())
			Host.Step();
		return level.Entities.OfType<TaikoNote>().Single();
	}

	[Theory]
	[InlineData("1,0\n2,100", 2)]
	[InlineData(null, 1)]
	public void TalkingToTheMapObjectOpensTheStageWithItsSongAndChart(string chart, int misses)
	{
		EntityData entry = Host.Data("VSRGEngineHelper/MapSelectEntry", 160f, 120f);
		if (chart != null)
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path, chart);
			Audio.EventLengths["event:/test/short"] = 1000;
			entry.Values["songEvent"] = "event:/test/short";
			entry.Values["filePath"] = path;
		}
		Player player = Host.Room(entry).Tracker.GetEntity<Player>();
		Host.Press(Keys.X);
		Assert.Equal(Player.StDummy, player.StateMachine.State);

		// 120 frames are two seconds, past the end of the one-second test song.
		Host.Step(120);
		VSRGScene stage = Assert.IsType<VSRGScene>(Engine.Scene);
		// The first text drawn is the accuracy: with two missed notes it is 1/611, about 0.16%,
		// and with the default chart it is 1/306, about 0.33%.
		Assert.Equal($"{1f / (305 * misses + 1):P2}", Host.Shown[0]);
		Assert.Equal(chart != null, stage.Entities.OfType<ExitEntity>().Any());
	}

	[Fact]
	public void DrumStepsThroughItsPatternOnTheBeatAndStopsUnderTheFlag()
	{
		Level level = Host.Room(Host.Data("VSRGEngineHelper/TaikoDrum", 200f, 40f, ("pattern", "dkx"), ("direction", 7)));
		string spawned = "";
		for (int i = 0; i < 110; i++)
		{
			Host.Step();
			// Only notes spawned this frame still sit at the drum's X plus one, so each note is
			// counted once.
			foreach (TaikoNote note in level.Entities.OfType<TaikoNote>().Where(note => note.Position.X == 201f))
				spawned += note.Don ? "d" : "k";
		}
		// Over 110 frames the pattern runs twice, and its x steps spawn nothing, giving dkdk.
		Assert.Equal("dkdk", spawned);
		Assert.All(level.Entities.OfType<TaikoNote>(), note => Assert.True(note.Position.X < 201f));

		level.Session.Flags.Add(Flag);
		int notes = level.Entities.OfType<TaikoNote>().Count();
		Host.Step(40);
		Assert.Equal(notes, level.Entities.OfType<TaikoNote>().Count());
		Assert.Null(level.Tracker.GetEntity<CassetteBlockManager>());
	}

	[Fact]
	public void NoteMovesBpmPixelsASecondIsGoneAfterThreeSecondsAndFreezesUnderTheFlag()
	{
		Level level = Host.Room(Host.Data("VSRGEngineHelper/TaikoDrum", 200f, 100f, ("pattern", "dxxxxxxxxxx"), ("bpm", 60), ("direction", 0)));
		TaikoNote note = NextNote(level);
		Host.Step(30);
		// At 60 pixels a second, 30 frames move the note 30 pixels, from y 101 to 71.
		Assert.Equal(new Vector2(201f, 71f), note.Position);

		level.Session.Flags.Add(Flag);
		Host.Step(200);
		Assert.Equal(new Vector2(201f, 71f), note.Position);
		// The level draws at six times scale with the camera at zero, so this screen point lies
		// inside the frozen note.
		Assert.Equal(new Color(120, 30, 30), Host.Pixel((note.Position + new Vector2(10f)) * 6f));

		level.Session.Flags.Remove(Flag);
		// Frozen frames do not count toward the three seconds: 30 plus 145 moving frames keep the
		// note, and ten more pass 180.
		Host.Step(145);
		Assert.Same(level, note.Scene);
		Host.Step(10);
		Assert.Null(note.Scene);
	}

	[Fact]
	public void DonNoteKillsThePlayerAndKatNoteBouncesThemThenEachIsGone()
	{
		Level level = Host.Room(Host.Data("VSRGEngineHelper/TaikoDrum", 200f, 100f, ("pattern", "dk")));
		Player player = level.Tracker.GetEntity<Player>();
		TaikoNote don = NextNote(level);
		Host.Step(25);
		Assert.True(player.Dead);
		Assert.Equal(0f, player.Speed.Y);
		Assert.Null(don.Scene);

		TaikoNote kat = level.Entities.OfType<TaikoNote>().Single();
		Assert.False(kat.Don);
		Host.Step(20);
		// A kat note leaves the player alive and gives the bounce's upward speed of 140.
		Assert.Equal(-140f, player.Speed.Y);
		Assert.Null(kat.Scene);
	}
}
