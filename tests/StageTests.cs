/*
 * Plays short charts through Host and checks judgements, combo and accuracy texts, the pause menu,
 * and the move to the results scene and back to the level. A chart line gives a column and a time,
 * and a third number makes a hold.
 */
using System.Linq;
using Celeste;
using Celeste.Mod.VSRGEngineHelper.Entities;
using Celeste.Mod.VSRGEngineHelper.Scenes;
using Microsoft.Xna.Framework.Input;
using Monocle;
using Xunit;

namespace VSRGEngineHelper.Tests;

public class StageTests
{
	[Fact]
	public void TapsAreJudgedByTheirWindowAndAPassedNoteMisses()
	{
		Host.Stage("1,1000\n1,2000\n1,3000");
		Host.PressAt(Keys.Left, 1000);
		// Expected accuracy is formatted with P2, like the shown text, so the test doesn't depend
		// on culture.
		Assert.Equal([$"{1f:P2}", "1", "MA"], Host.Shown);
		Host.PressAt(Keys.Left, 2050);
		Assert.Equal("GR", Host.Shown[2]);
		Host.PressAt(Keys.Left, 2700);
		Assert.Equal([$"{506f / 611:P2}", "2", "GR"], Host.Shown);
		Host.StepUntil(3200);
		Host.Step();
		Assert.Equal([$"{506f / 916:P2}", "0", "MS"], Host.Shown);
	}

	[Fact]
	public void HoldIsJudgedOnPressAndReleaseAndOneNeverPressedMissesOnce()
	{
		Host.Stage("1,1000,2000\n2,2500,3000");
		Host.StepUntil(1000);
		// Adding the key to MInput.Held keeps it down until it is removed at the hold's end.
		MInput.Held.Add(Keys.Left);
		Host.StepUntil(2000);
		MInput.Held.Remove(Keys.Left);
		Host.Step();
		Assert.Equal([$"{1f:P2}", "2", "MA"], Host.Shown);
		Host.StepUntil(3500);
		// The second hold is never pressed and counts as a single MS, dropping the combo to 0.
		Assert.Equal([$"{611f / 916:P2}", "0", "MS"], Host.Shown);
	}

	[Fact]
	public void PauseStopsTheSongAndTheMenuContinuesRestartsAndQuits()
	{
		Level level = Host.Stage("1,100");
		Scene stage = Engine.Scene;
		Host.Press(Keys.Escape);
		Host.Step(60);
		// The song stops while paused, so the note at 100 is still unjudged.
		Assert.Equal([$"{1f:P2}", "0", "", "Paused", "Continue", "Restart", "Quit"], Host.Shown);

		Host.Press(Keys.C);
		Host.Step(30);
		Assert.Equal("MS", Host.Shown[2]);

		Host.Press(Keys.Escape);
		// One Down and C picks Restart, which makes a new VSRGScene with cleared texts.
		Host.Press(Keys.Down);
		Host.Press(Keys.C);
		Assert.IsType<VSRGScene>(Engine.Scene);
		Assert.NotSame(stage, Engine.Scene);
		Assert.Equal([$"{1f:P2}", "0", ""], Host.Shown);

		Host.Press(Keys.Escape);
		Host.Press(Keys.Down);
		Host.Press(Keys.Down);
		Host.Press(Keys.C);
		Host.Step(35);
		// Quit leaves for a new Level that keeps the same Session.
		Assert.NotSame(level, Engine.Scene);
		Assert.Same(level.Session, Assert.IsType<Level>(Engine.Scene).Session);
	}

	[Fact]
	public void SongEndShowsOneResultsSceneAfterThreeSecondsAndConfirmReturnsToTheLevel()
	{
		Level level = Host.Stage("1,300\n2,600", 1000);
		Host.PressAt(Keys.Left, 300);
		Host.Step(200);
		Assert.Single(Assert.IsType<VSRGScene>(Engine.Scene).Entities.OfType<ExitEntity>());

		Host.Step(20);
		Scene results = Assert.IsType<ResultsScene>(Engine.Scene);
		Host.Step(5);
		// Five more frames keep the same results scene, so only one is made.
		Assert.Same(results, Engine.Scene);
		Assert.Equal(["Results", $"{306f / 611:P2}", "Max Combo 1", "MA 1", "PF 0", "GR 0", "OK 0", "BD 0", "MS 1"], Host.Shown);

		Host.Press(Keys.C);
		Assert.Same(level.Session, Assert.IsType<Level>(Engine.Scene).Session);
	}
}
