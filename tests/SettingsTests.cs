/*
 * Tests how the module's settings change a running stage: skin colours, frame rate from a save
 * file, receptor offset, scroll speed, global offset and the column keys. Each test changes the
 * shared static settings, opens a stage through Host, steps frames or presses keys at song times,
 * then checks drawn pixels, Engine.DeltaTime or the Shown texts.
 */
using System;
using System.IO;
using Celeste.Mod.VSRGEngineHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Monocle;
using Xunit;

namespace VSRGEngineHelper.Tests;

public class SettingsTests : IDisposable
{
	private static VSRGEngineHelperModuleSettings Settings => VSRGEngineHelperModule.Settings;

	/// <summary>
	/// xUnit makes a new instance for each test and disposes it afterwards, so reloading here
	/// undoes whatever the test put into the static settings.
	/// </summary>
	public void Dispose() => VSRGEngineHelperModule.Instance.LoadSettings();

	[Theory]
	[InlineData(false, "606060", "e6e6e6")]
	[InlineData(true, "285ac8", "ff8c28")]
	public void AltSkinDrawsTheOtherSkinsReceptorsAndNotes(bool altSkin, string receptor, string note)
	{
		Settings.AltSkin = altSkin;
		Host.Stage("2,2000");
		Host.Step(30);
		// The receptor and note colours expected for each skin are read at fixed screen points
		// after 30 frames.
		Assert.Equal(Calc.HexToColor(receptor), Host.Pixel(new Vector2(700f, 960f)));
		Assert.Equal(Calc.HexToColor(note), Host.Pixel(new Vector2(880f, 550f)));
	}

	[Fact]
	public void FrameRateFromTheSaveFileSetsTheStagesFrameTimeAndLeavingItRestoresSixty()
	{
		Directory.CreateDirectory("Saves");
		File.WriteAllText("Saves/modsettings-VSRGEngineHelper.celeste", "FrameRate: 120\n");
		VSRGEngineHelperModule.Instance.LoadSettings();
		// The file is deleted straight after loading, so the reload in Dispose returns to the
		// default settings rather than 120.
		File.Delete("Saves/modsettings-VSRGEngineHelper.celeste");

		Host.Stage("1,5000", 500);
		Assert.Equal(1 / 120f, Engine.DeltaTime, 1e-6);
		Host.Step(70);
		// After 70 frames the stage has ended and the frame time is back at 1/60.
		Assert.Equal(1 / 60f, Engine.DeltaTime, 1e-6);

		Host.Stage("1,5000");
		Assert.Equal(1 / 120f, Engine.DeltaTime, 1e-6);
		// Escape pauses; two Downs and C pick Quit, the third pause menu item, which also has to
		// restore 1/60.
		Host.Press(Keys.Escape);
		Host.Press(Keys.Down);
		Host.Press(Keys.Down);
		Host.Press(Keys.C);
		Host.Step(70);
		Assert.Equal(1 / 60f, Engine.DeltaTime, 1e-6);
	}

	[Fact]
	public void ReceptorOffsetAndScrollSpeedMoveWhenAPassingNoteIsMissed()
	{
		Settings.ReceptorOffset = 300;
		Settings.ScrollSpeed = 2f;
		Host.Stage("1,1000");
		Host.StepUntil(800);
		Host.Step();
		// With this offset and speed the note is not yet missed at 800 but is by 850.
		Assert.Equal("", Host.Shown[2]);
		Host.StepUntil(850);
		Host.Step();
		Assert.Equal("MS", Host.Shown[2]);
	}

	[Fact]
	public void ANoteAlreadyPastTheBottomWhenTheStageOpensIsMissed()
	{
		Settings.ReceptorOffset = 400;
		Host.Stage("1,0");
		Host.Step();
		Assert.Equal("MS", Host.Shown[2]);
	}

	[Fact]
	public void GlobalOffsetMakesThePressThatIsJudgedOnTimeComeThatMuchEarlier()
	{
		Settings.GlobalOffset = 100;
		Host.Stage("1,1000");
		Host.PressAt(Keys.Left, 900);
		// A 100 ms global offset makes a press 100 ms before the note the one judged MA.
		Assert.Equal("MA", Host.Shown[2]);
	}

	[Fact]
	public void EachColumnKeyJudgesItsOwnColumn()
	{
		Host.Stage("1,1000\n2,1500\n3,2000\n4,2500");
		Host.PressAt(Keys.Left, 1000);
		Host.PressAt(Keys.Down, 1500);
		Host.PressAt(Keys.Up, 2000);
		Host.PressAt(Keys.Right, 2500);
		Assert.Equal([$"{1f:P2}", "4", "MA"], Host.Shown);
	}
}
