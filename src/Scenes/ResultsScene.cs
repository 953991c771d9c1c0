/*
 * Draws a finished run's results over a background picture and waits for confirm to reload the
 * level it came from. Accuracy is shown as a percentage with two decimals, then max combo, then
 * one row per judgement, 80 pixels apart from y 480.
 */
using System.Collections.Generic;
using System.Linq;
using Celeste.Mod.VSRGEngineHelper.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Monocle;

namespace Celeste.Mod.VSRGEngineHelper.Scenes;

/// <summary>
/// Shows a finished run's accuracy, max combo and the count of each judgement; confirm returns to the level.
/// </summary>
public class ResultsScene : Scene
{
	/// <summary>
	/// The order here is the order of the rows; a result string not in this list is never counted
	/// or shown.
	/// </summary>
	private static readonly string[] Judgements = ["MA", "PF", "GR", "OK", "BD", "MS"];

	private Level ReturnTo;
	private int MaxCombo;
	private float Accuracy;
	private List<string> HitResults;

	public ResultsScene(Level returnTo, int maxCombo, float accuracy, List<string> hitResults, Chart chart)
	{
		ReturnTo = returnTo;
		MaxCombo = maxCombo;
		Accuracy = accuracy;
		HitResults = hitResults;
	}

	public override void Update()
	{
		base.Update();
		if (Input.MenuConfirm.Pressed)
		{
			// The session's music is applied before the level is reloaded, so the level's own song
			// plays again after the stage.
			ReturnTo.Session.Audio.Apply();
			Engine.Scene = new LevelLoader(ReturnTo.Session);
		}
	}

	public override void Render()
	{
		Draw.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, null, Engine.ScreenMatrix);
		Draw.SpriteBatch.Draw(GFX.Gui["vsrg/mapbackgrounds/gur"].Texture.Texture_Safe, Vector2.Zero, Color.White * 0.96f);
		DrawOutlineText(Dialog.Clean("vsrg_results_header"), new Vector2(960f, 120f));
		DrawOutlineText($"{Accuracy:P2}", new Vector2(960f, 240f));
		DrawOutlineText($"{Dialog.Clean("vsrg_results_maxcombo")} {MaxCombo}", new Vector2(960f, 340f));
		for (int i = 0; i < Judgements.Length; i++)
		{
			string judgement = Judgements[i];
			// Each row rescans the whole list, so a run with no notes shows zero for every
			// judgement.
			DrawOutlineText($"{judgement} {HitResults.Count(result => result == judgement)}", new Vector2(960f, 480f + i * 80f));
		}
		Draw.SpriteBatch.End();
		base.Render();
	}

	private void DrawOutlineText(string text, Vector2 at)
	{
		ActiveFont.DrawEdgeOutline(text, at, Vector2.One / 2, Vector2.One, Color.White, 4, Color.Black, 0, Color.Transparent);
	}
}
