/*
 * Runs one four-column rhythm round: it plays the song event, turns the FMOD timeline into a
 * millisecond song clock, scrolls each column's notes toward the receptors, judges key presses and
 * releases, and tracks combo and accuracy. Update advances the clock, judges input and opens or
 * drives the pause menu. Render draws the stage and, through RenderColumn, also marks notes that
 * scrolled past as misses, so judging is split across both passes. Each judgement is appended to
 * HitResults, which feeds the on-screen accuracy and the ResultsScene reached through ExitEntity.
 * Quitting from pause fades out and reloads the given level's session.
 */
using Celeste.Mod.VSRGEngineHelper.Entities;
using Celeste.Mod.VSRGEngineHelper.Utils;
using FMOD.Studio;
using Monocle;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Celeste.Mod.VSRGEngineHelper.Scenes;

public class VSRGScene : Scene
{
	private Level ReturnTo;
	private VirtualRenderTarget RenderTarget;
	private EventInstance audio;
	private EventInstance snapshot;
	private TextMenu PauseMenu;
	
	private float pauseFade;
    private bool gameActive;
	private float gameDelay;
    private bool leaving;
    private string songEventName;
    private string chartPath;
	
	private Texture2D receptorTexture;
	private Texture2D receptorTextureD;
	private Texture2D tailTexture;
	
	/// <summary>
	/// Gates the song clock, input judging and the pressed receptor textures; it is false for as
	/// long as a pause menu exists.
	/// </summary>
	private bool CanPause => PauseMenu == null;

	private float songTime = 0f;
	/// <summary>
	/// Fixed millisecond shift added to the timeline position along with the user's GlobalOffset;
	/// with a raw position of 1000 and GlobalOffset 0, the clock reads 845.
	/// </summary>
	private float songOffset = -155f;
	
	private Color normalTailColor = new(80, 80, 80, 255);
	private Color failTailColor = new(50, 50, 50, 255);
	
	/// <summary>
	/// Judgement codes in the order they happen. The constructor seeds an empty entry so Render's
	/// HitResults.Last() has something to show before the first judgement; that entry matches no
	/// case in CalculateAccuracy and is drawn white.
	/// </summary>
	private List<string> HitResults = [];
	private float lastReleaseTime = 0f;
	private float lastPressTime = 0f;
	private int Combo = 0;
	private int MaxCombo = 0;
	
	private Chart Chart;
	
	private bool exited = false;
	public int lengthMs = 10000;
	
	/// <summary>
	/// Clock smoothing: lastAudioTime is the latest timeline reading that changed, and
	/// elapsedSinceAudioTime is frame time added since then, so songTime keeps moving between
	/// readings that did not change.
	/// </summary>
	private float lastAudioTime = 0f;
	private float interpolatedSongTime = 0f;
	private float elapsedSinceAudioTime = 0f;

	public VSRGScene(Level returnTo, string songPath, string filePath)
	{
		ReturnTo = returnTo;
		// Released again in End.
		RenderTarget = VirtualContent.CreateRenderTarget("vsrg", 1920, 1080);
		new FadeWipe(this, wipeIn: true);
		Audio.SetMusic(null);
		Audio.SetAmbience(null);
		
		receptorTexture = VSRGEngineHelperModule.Settings.AltSkin ?
			GFX.Gui["vsrg/receptor/receptor"].Texture.Texture_Safe :
			GFX.Gui["vsrg/receptor/circle/receptor"].Texture.Texture_Safe;
		receptorTextureD = VSRGEngineHelperModule.Settings.AltSkin ?
			GFX.Gui["vsrg/receptor/receptorD"].Texture.Texture_Safe :
			GFX.Gui["vsrg/receptor/circle/receptorD"].Texture.Texture_Safe;
		tailTexture = GFX.Gui["vsrg/note/t"].Texture.Texture_Safe;
		songEventName = songPath;
		chartPath = filePath;
		Chart = Chart.Load(filePath);
		RendererList.UpdateLists();
		// This sets the engine's global frame step; the song-end and quit paths put it back to 60
		// before leaving.
		ApplyFrameRate(VSRGEngineHelperModule.Settings.FrameRate);
		HitResults.Add("");
	}
	
	public void ApplyFrameRate(int fps)
	{
		// A tick is 100 ns, so 1e7 / fps is one frame; at 144 fps that rounds to 69444 ticks,
		// about 6.94 ms.
		Engine.Instance.TargetElapsedTime = new TimeSpan((long)Math.Round(1e7 / fps));
	}
	
    public override void Begin()
    {
        // The song starts in Begin rather than the constructor, so playback starts when the scene
        // becomes active.
        audio = Audio.Play(songEventName);
        base.Begin();
    }

    public override void End()
    {
        RenderTarget.Dispose();
        Audio.BusStopAll("bus:/gameplay_sfx");
        Audio.Stop(audio);
        if (snapshot != null)
        {
            Audio.ReleaseSnapshot(snapshot);
        }
        snapshot = null;
        base.End();
    }

    public void CreatePauseMenu()
    {
	    Audio.Play("event:/ui/game/pause");
		Audio.PauseGameplaySfx = true;
		// Kept in a field so resuming, quitting and End can each release it.
		snapshot = Audio.CreateSnapshot("snapshot:/pause_menu");
		
		TextMenu menu = [];
		menu.Add(new TextMenu.Header(Dialog.Clean("vsrg_pause_header")));
		// Continue runs the resume handler assigned to OnCancel below; the lambda reads OnCancel
		// when pressed, so it picks up that later assignment.
		menu.Add(new TextMenu.Button(Dialog.Clean("vsrg_pause_continue")).Pressed(() =>
		{
		    menu.OnCancel();
		}));
		menu.Add(new TextMenu.Button(Dialog.Clean("vsrg_pause_restart")).Pressed(() =>
		{
		    Audio.PauseGameplaySfx = false;
		    // Restarting builds a fresh scene from the same level, event and chart path; leaving
		    // this scene runs its End, which stops its audio and releases the snapshot.
		    Engine.Scene = new VSRGScene(ReturnTo, songEventName, chartPath);
		}));
		menu.Add(new TextMenu.Button(Dialog.Clean("vsrg_pause_quit")).Pressed(() =>
		{
		    // leaving keeps Update from opening the pause menu again while the fade runs.
		    leaving = true;
		    gameActive = false;
		    SetSong(null);
		    new FadeWipe(this, wipeIn: false, delegate
			{
				Audio.BusStopAll("bus:/gameplay_sfx");
				Audio.PauseGameplaySfx = false;
				Audio.ReleaseSnapshot(snapshot);
				Audio.Stop(audio);
				snapshot = null;
				// With no level given, the wipe finishes without changing scene; otherwise the
				// level is reloaded from its session at 60 fps with the session's audio reapplied.
				if (ReturnTo != null)
				{
				    ApplyFrameRate(60);
					ReturnTo.Session.Audio.Apply();
					new FadeWipe(ReturnTo, wipeIn: true);
					Engine.Scene = new LevelLoader(ReturnTo.Session);
				}
			});
		}));

		// One resume handler serves OnPause, OnESC and OnCancel; clearing PauseMenu makes CanPause
		// true, so the clock and input resume on the next Update.
		Action onEsc = menu.OnPause = () =>
		{
			Audio.PauseGameplaySfx = false;
			Audio.ReleaseSnapshot(snapshot);
			snapshot = null;
			gameDelay = 0.1f;
			PauseMenu = null;
			gameActive = true;
			menu.RemoveSelf();
		};
		menu.OnESC = onEsc;
		menu.OnCancel = onEsc;
		
		gameActive = false;
		// Update and Render drive the menu through this field, and setting it turns CanPause off,
		// freezing the song clock and note input.
		PauseMenu = menu;
    }

    public override void Update()
    {
	    base.Update();

		if (CanPause)
		{
		    // FMOD reports the timeline position in milliseconds.
		    audio.getTimelinePosition(out int rawSongTime);
		    float exactSongTime = rawSongTime + songOffset + VSRGEngineHelperModule.Settings.GlobalOffset;
		    
		    // The clock resyncs only when the reading moves more than 1 ms from the last one;
		    // otherwise frame time is added. With both offsets zero and three readings of 1000 at
		    // 60 fps, songTime is 1000, then about 1016.7, then about 1033.3.
		    if (Math.Abs(exactSongTime - lastAudioTime) > 1f)
		    {
		        lastAudioTime = exactSongTime;
		        elapsedSinceAudioTime = 0f;
		    }
		    
		    interpolatedSongTime = lastAudioTime + elapsedSinceAudioTime;
		    elapsedSinceAudioTime += Engine.DeltaTime * 1000f;
		    
		    songTime = interpolatedSongTime;
		    
		    audio.getDescription(out EventDescription audioDescription);
		    // The catch branch is what ends the song here: the first time, it sets exited and adds an
		    // ExitEntity, which moves on to results.
		    try
		    {
		        audioDescription.getLength(out lengthMs);
		    }
		    catch
		    {
		        if (!exited)
		        {
		            exited = true;
		            ApplyFrameRate(60);
		            // Accuracy is frozen here with the same SV2 argument the on-screen display
		            // uses, and the live HitResults list is handed over.
		            Add(new ExitEntity(Vector2.Zero, ReturnTo, MaxCombo, CalculateAccuracy(HitResults, true), HitResults, Chart));
		        }
		    }
		}
		
		if (CanPause)
		{
		    // Presses are judged before releases, so a tap pressed and released in the same frame
		    // is handled in that order; each press judges at most one note in its column.
		    if (VSRGEngineHelperModuleSettings.LeftKey.Button.Pressed) HitCheck(Chart.Column1Notes);
		    if (VSRGEngineHelperModuleSettings.DownKey.Button.Pressed) HitCheck(Chart.Column2Notes);
		    if (VSRGEngineHelperModuleSettings.UpKey.Button.Pressed) HitCheck(Chart.Column3Notes);
		    if (VSRGEngineHelperModuleSettings.RightKey.Button.Pressed) HitCheck(Chart.Column4Notes);
	
		    if (VSRGEngineHelperModuleSettings.LeftKey.Button.Released) ReleaseCheck(Chart.Column1Notes);
		    if (VSRGEngineHelperModuleSettings.DownKey.Button.Released) ReleaseCheck(Chart.Column2Notes);
		    if (VSRGEngineHelperModuleSettings.UpKey.Button.Released) ReleaseCheck(Chart.Column3Notes);
		    if (VSRGEngineHelperModuleSettings.RightKey.Button.Released) ReleaseCheck(Chart.Column4Notes);
		}
		
	    // The pause check runs after input, so the frame that opens the menu has already judged
	    // its notes; while a menu is open the pause keys go to it instead.
	    if (PauseMenu != null)
	    {
		    PauseMenu.Update();
	    }
	    else if (!leaving && (Input.Pause.Pressed || Input.ESC.Pressed))
	    {
		    // Consuming both buffers keeps the same press from being seen again by the new menu on
		    // its first update.
		    Input.Pause.ConsumeBuffer();
		    Input.ESC.ConsumeBuffer();
		    CreatePauseMenu();
	    }

	    // Moves at 6 units per second toward 0.75 while paused, so full dimming takes 0.125 s, and
	    // fades back to 0 after resuming.
	    pauseFade = Calc.Approach(pauseFade, PauseMenu != null ? 0.75f : 0f, Engine.DeltaTime * 6f);
    }

    /// <summary>
    /// Draws one column and also judges misses, so notes that pass unplayed are marked during
    /// Render rather than Update.
    /// </summary>
    private void RenderColumn(List<Note> notes, int column)
    {
	    foreach (Note note in notes)
	    {
		    if (note.IsHit)
			    continue;
		    
		    // Receptor line (888 plus ReceptorOffset) minus time-to-hit times 0.25 px per ms
		    // scaled by ScrollSpeed; at speed 1 and offset 0, a note 400 ms ahead sits at 788 and
		    // one 400 ms late at 988.
		    float notePos = 888f + VSRGEngineHelperModule.Settings.ReceptorOffset - (note.TimingMs - songTime) * (0.25f * VSRGEngineHelperModule.Settings.ScrollSpeed);
		    float releasePos = 888f + VSRGEngineHelperModule.Settings.ReceptorOffset - (note.EndingMs - songTime) * (0.25f * VSRGEngineHelperModule.Settings.ScrollSpeed);
		    
		    // Only notes above the screen are culled, so one already past the bottom still reaches
		    // the miss check. Hold notes are never culled so their tails stay visible while the head
		    // is off screen.
		    if (notePos < -100 && !note.IsHold)
				continue;
		    
		    // A positive EndingMs draws a tail from the higher of head and tail end down to the
		    // head, or to the receptor while held; both parts use the darker colour once the
		    // release is judged MS.
		    if (note.EndingMs > 0 && !(notePos < -100))
		    {
			    Draw.Line(PosXFromColumn(column) + 76, Math.Min(notePos, releasePos) + 100, PosXFromColumn(column) + 76, LockPosY(note, notePos) + 8 + 80,
				    note.ReleaseJudgement == "MS" ? failTailColor : normalTailColor, 100);
			    Draw.SpriteBatch.Draw(tailTexture, new Vector2(PosXFromColumn(column) + 10, releasePos), null, 
				    note.ReleaseJudgement == "MS" ? failTailColor : normalTailColor, 0, Vector2.One / 2, 0.95f, SpriteEffects.None, 1);
		    }
		    
		    // LockPosY pins the head of a hold being held at the receptor line.
		    Draw.SpriteBatch.Draw(NoteTextureFromColumn(column), new Vector2(PosXFromColumn(column) + 7, LockPosY(note, notePos) + 8), null, 
			    Color.White, 0, Vector2.One / 2, 0.55f, SpriteEffects.None, 1);
		    
		    // Miss window: more than 158 ms late, or below 1100 px. A tap misses once; an unheld
		    // hold misses its head and is also marked released so no release judgement follows; a
		    // held hold misses its release when its tail end passes 1100 px.
		    if (note.TimingMs - songTime < -158 || notePos > 1100)
		    {
			    if (!note.IsHold)
			    {
				    note.IsHit = true;
				    HitResults.Add("MS");
				    // MaxCombo takes the streak before Combo resets, so a streak ending in a miss
				    // still counts.
				    MaxCombo = int.Max(Combo, MaxCombo);
				    Combo = 0;
			    }
			    
			    if (note.IsHold && !note.IsHeld && !note.IsReleased)
			    {
				    note.IsHeld = true;
				    note.IsReleased = true;
				    HitResults.Add("MS");
				    MaxCombo = int.Max(Combo, MaxCombo);
				    Combo = 0;
			    }
			    else if (releasePos > 1100 && note.IsHold && note.IsHeld && !note.IsReleased)
			    {
				    note.IsReleased = true;
				    HitResults.Add("MS");
				    MaxCombo = int.Max(Combo, MaxCombo);
				    Combo = 0;
			    }
		    }
	    }
    }

    public override void Render()
    {
		Draw.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, null, Engine.ScreenMatrix);
        
        Draw.SpriteBatch.Draw(GFX.Gui["vsrg/mapbackgrounds/gur"].Texture.Texture_Safe, Vector2.Zero, Color.White * 0.96f);
		Draw.Rect(660f, 0f, 600f, 1080, Color.Black);
		Draw.SpriteBatch.Draw(GFX.Gui["vsrg/stage/stage-gradient"].Texture.Texture_Safe, new Vector2(532f, 0f), Color.Black);
		Draw.SpriteBatch.Draw(GFX.Gui["vsrg/stage/stage-gradient-flipped-because-scale-negative-1f-while-using-draw-dot-spritebatch-dot-draw-doesnt-work"].Texture.Texture_Safe, 
			new Vector2(1260, 0), null, Color.Black, 0, Vector2.One / 2, 1, SpriteEffects.None, 1);
		
		// Each receptor shows its pressed texture while its key is held and no pause menu is open;
		// the x positions match PosXFromColumn.
		Draw.SpriteBatch.Draw(ReceptorTextureFromColumn(1, CanPause && VSRGEngineHelperModuleSettings.LeftKey.Button.Check), new Vector2(660f, 888 + VSRGEngineHelperModule.Settings.ReceptorOffset), null, Color.White, 0, Vector2.One / 2, 1.5f, SpriteEffects.None, 1);
		Draw.SpriteBatch.Draw(ReceptorTextureFromColumn(2, CanPause && VSRGEngineHelperModuleSettings.DownKey.Button.Check), new Vector2(810f, 888 + VSRGEngineHelperModule.Settings.ReceptorOffset), null, Color.White, 0, Vector2.One / 2, 1.5f, SpriteEffects.None, 1);
		Draw.SpriteBatch.Draw(ReceptorTextureFromColumn(3, CanPause && VSRGEngineHelperModuleSettings.UpKey.Button.Check), new Vector2(960f, 888 + VSRGEngineHelperModule.Settings.ReceptorOffset), null, Color.White, 0, Vector2.One / 2, 1.5f, SpriteEffects.None, 1);
		Draw.SpriteBatch.Draw(ReceptorTextureFromColumn(4, CanPause && VSRGEngineHelperModuleSettings.RightKey.Button.Check), new Vector2(1110f, 888 + VSRGEngineHelperModule.Settings.ReceptorOffset), null, Color.White, 0, Vector2.One / 2, 1.5f, SpriteEffects.None, 1);
		
		RenderColumn(Chart.Column1Notes, 1);
		RenderColumn(Chart.Column2Notes, 2);
		RenderColumn(Chart.Column3Notes, 3);
		RenderColumn(Chart.Column4Notes, 4);

		// Accuracy, combo and the latest judgement are redrawn each frame from HitResults; P2
		// prints a percentage with two decimals.
		DrawOutlineText($"{CalculateAccuracy(HitResults, true):P2}", new Vector2(960f, 120f), Vector2.One / 2, Vector2.One, Color.White);
		DrawOutlineText($"{Combo}", new Vector2(960f, 420), Vector2.One / 2, Vector2.One, Color.White);
		DrawOutlineText($"{HitResults.Last() ?? ""}", new Vector2(960, 500), Vector2.One / 2, Vector2.One, ColorFromJudgement(HitResults.Last()));
		
        Draw.SpriteBatch.End();
        
        

        // The dimming overlay keeps drawing while pauseFade decays after the menu closes.
        if (PauseMenu != null || pauseFade > 0f)
        {
	        Draw.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, null, RasterizerState.CullNone, null, Engine.ScreenMatrix);
	        Draw.Rect(-1f, -1f, 1922f, 1082f, Color.Black * pauseFade);
	        if (PauseMenu != null)
	        {
		        PauseMenu.Render();
	        }
	        Draw.SpriteBatch.End();
        }
        
        base.Render();
    }

    /// <summary>
    /// Judges the first note in list order that is neither hit nor held, then stops, so list order
    /// decides which note a press targets. A press more than 158 ms from that note judges nothing
    /// and leaves it for later; 50 ms off gives GR.
    /// </summary>
    private void HitCheck(List<Note> notes)
    {
	    foreach (Note note in notes)
	    {
		    if (note.IsHit || note.IsHeld)
			    continue;
		    
	        float timestamp = Math.Abs(note.TimingMs - songTime);
	        lastPressTime = timestamp;
		    
	        string judgement = timestamp switch
	        {
		        <= 16 => "MA",
		        <= 34 => "PF",
		        <= 67 => "GR",
		        <= 97 => "OK",
		        <= 121 => "BD",
		        <= 158 => "MS",
		        _ => null
	        };

	        if (judgement != null)
	        {
		        // MS inside the window still uses up the note and resets the combo.
		        if (judgement != "MS") Combo++;
		        else Combo = 0;
		        MaxCombo = int.Max(Combo, MaxCombo);
		        // Hold heads become held instead of hit, so RenderColumn pins them and
		        // ReleaseCheck can judge their end.
		        if (!note.IsHold) note.IsHit = true; else note.IsHeld = true;
		        HitResults.Add(judgement);
		    }
	        break;
	    }
    }
    
    /// <summary>
    /// Judges the first hold in the column that is held but not released, by distance from its
    /// EndingMs. Unlike presses, any distance gives a result: up to 50 ms is MA, up to 140 ms PF,
    /// beyond that MS; 110 ms off gives PF.
    /// </summary>
    private void ReleaseCheck(List<Note> notes)
    {
	    foreach (Note note in notes)
	    {
		    if (!note.IsHold) continue;
		    
		    if (note.IsHeld && !note.IsReleased)
		    {
		        float timestamp = Math.Abs(note.EndingMs - songTime);
		        lastReleaseTime = timestamp;
		    
		        string judgement = timestamp switch
		        {
                    <= 24 => "MA",
                    <= 50 => "MA", 
                    <= 100 => "PF",
                    <= 120 => "PF",
                    <= 140 => "PF",
                    <= 320 => "MS",
                    _ => "MS" 
                };

		        if (judgement != "MS") Combo++;
		        else Combo = 0;
		        MaxCombo = int.Max(Combo, MaxCombo);
		        
		        note.IsReleased = true;
		        note.ReleaseJudgement = judgement;
		        // Only a non-MS release marks the hold as hit, which drops it from RenderColumn;
		        // after an MS release it stays in the draw loop in the fail colour.
		        if (note.ReleaseJudgement is "MA" or "PF" or "GR" or "OK") note.IsHit = true;
		        HitResults.Add(judgement);
		        break;
		    }
	    }
    }

    /// <summary>
    /// Codes outside the six listed, including the seeded empty entry, fall back to white.
    /// </summary>
    private Color ColorFromJudgement(string judgement)
    {
	    return judgement switch
	    {
		    "MA" => Color.Gold,
		    "PF" => Color.Yellow,
		    "GR" => Color.Green,
		    "OK" => Color.Blue,
		    "BD" => Color.Purple,
		    "MS" => Color.Red,
		    _ => Color.White
	    };
    }
	/// <summary>
	/// Left edges of the columns, 150 px apart; other values fall back to column 1.
	/// </summary>
	private float PosXFromColumn(int column) => column switch
	{
		1 => 660,
		2 => 810,
		3 => 960,
		4 => 1110,
		_ => 660
	};
	
	/// <summary>
	/// Weighted score: MA counts 305 when SV2 is true and 300 otherwise, PF 300, GR 200, OK 100, BD
	/// 50, MS 0, divided by the MA weight times the number of counted judgements, with 1 added to
	/// both sides so an empty list gives 1. With SV2, one MA and one MS give 306 / 611, about 0.50.
	/// </summary>
	private float CalculateAccuracy(List<string> judgementList, bool SV2)
	{
		float MAs = 0f;
		float PFs = 0f;
		float GRs = 0f;
		float OKs = 0f;
		float BDs = 0f;
		float MSes = 0f;
		
		foreach (string judgement in judgementList)
		{
			switch (judgement)
			{
				case "MA":
					MAs += 1;
					break;
				case "PF":
					PFs += 1;
					break;
				case "GR":
					GRs += 1;
					break;
				case "OK":
					OKs += 1;
					break;
				case "BD":
					BDs += 1;
					break;
				case "MS":
					MSes += 1;
					break;
			}
		}
		
		var MA = SV2 ? 305 : 300;
		return judgementList.Count >= 0 ? (MA * MAs + 300 * PFs + 200 * GRs + 100 * OKs + 50 * BDs + 1) / (MA * (MAs + PFs + GRs + OKs + BDs + MSes) + 1) : 1;
    }

    private void DrawOutlineText(string text, Vector2 at, Vector2 justify, Vector2 scale, Color color)
    {
	    ActiveFont.DrawEdgeOutline(text, at, justify, scale, color, 4, Color.Black, 0, Color.Transparent);
    }

    /// <summary>
    /// Holds being held are drawn at the receptor line; all other notes keep their scrolled
    /// position.
    /// </summary>
    private float LockPosY(Note note, float y)
    {
	    if (note.IsHold && note.IsHeld && !note.IsReleased)
	    {
		    return 888f + VSRGEngineHelperModule.Settings.ReceptorOffset;
	    }
	    
	    return y;
    }

    private Texture2D NoteTextureFromColumn(int column)
    {
	    return VSRGEngineHelperModule.Settings.AltSkin ? GFX.Gui[$"vsrg/note/{column}"].Texture.Texture_Safe : GFX.Gui[$"vsrg/note/circle/{column}"].Texture.Texture_Safe;
    }

    /// <summary>
    /// Picks the skin folder from AltSkin and adds the D suffix while the key is pressed, so column
    /// 2 pressed is "2receptorD".
    /// </summary>
    private Texture2D ReceptorTextureFromColumn(int column, bool pressed)
    {
	    return VSRGEngineHelperModule.Settings.AltSkin ? GFX.Gui[$"vsrg/receptor/{column}receptor{PressedSuffix(pressed)}"].Texture.Texture_Safe : GFX.Gui[$"vsrg/receptor/circle/{column}receptor{PressedSuffix(pressed)}"].Texture.Texture_Safe;
    }

    private string PressedSuffix(bool pressed)
    {
	    return pressed ? "D" : "";
    }
    
	/// <summary>
	/// The quit path passes null to silence the global music track before fading out.
	/// </summary>
	public void SetSong(string song = null)
	{
		Audio.SetMusic(song);
	}
}
