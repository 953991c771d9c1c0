/*
 * Holds the final combo, accuracy, judgement list and chart of a finished round, and three seconds
 * after being added it swaps the running scene for a ResultsScene built from them and the level to
 * return to.
 */
using System.Collections;
using System.Collections.Generic;
using Celeste.Mod.VSRGEngineHelper.Scenes;
using Celeste.Mod.VSRGEngineHelper.Utils;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste.Mod.VSRGEngineHelper.Entities;

public class ExitEntity : Entity
{
	private Level ReturnTo;
	
	private int MaxCombo;
	private float Accuracy;
	private List<string> HitResults;
	private Chart Chart;
	
	public ExitEntity(Vector2 position, Level returnTo, int maxCombo, float accuracy, List<string> hitResults, Chart chart)
	{
		ReturnTo = returnTo;
		MaxCombo = maxCombo;
		Accuracy = accuracy;
		HitResults = hitResults;
		Chart = chart;
		
		Add(new Coroutine(EndChart(), true));
	}
	
	private IEnumerator EndChart()
	{
		yield return 3f;
		Engine.Scene = new ResultsScene(ReturnTo, MaxCombo, Accuracy, HitResults, Chart);
	}
}
