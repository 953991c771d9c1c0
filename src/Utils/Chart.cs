using System;
using System.Collections.Generic;
using System.IO;

namespace Celeste.Mod.VSRGEngineHelper.Utils;

/// <summary>
/// The notes of a .bfly chart, one list a column. Each line of the file is "column,startMs" for a tap or
/// "column,startMs,endMs" for a hold, columns 1 to 4, in time order.
/// </summary>
public class Chart
{
	public List<Note> Column1Notes = [];
	public List<Note> Column2Notes = [];
	public List<Note> Column3Notes = [];
	public List<Note> Column4Notes = [];

	/// <summary>
	/// Reads the chart at a path relative to the mod's folder.
	/// </summary>
	public static Chart Load(string filePath)
	{
		Chart chart = new();
		List<Note>[] columns = [chart.Column1Notes, chart.Column2Notes, chart.Column3Notes, chart.Column4Notes];
		foreach (string line in File.ReadLines(Path.Combine(VSRGEngineHelperModule.Instance.Metadata.PathDirectory, filePath)))
		{
			int[] values = Array.ConvertAll(line.Split(','), int.Parse);
			columns[values[0] - 1].Add(new Note { TimingMs = values[1], EndingMs = values.Length > 2 ? values[2] : 0 });
		}
		return chart;
	}
}

public class Note
{
	public int TimingMs;
	/// <summary>
	/// The end of a hold; 0 for a tap.
	/// </summary>
	public int EndingMs;
	public bool IsHold => EndingMs > 0;
	public bool IsHit;
	public bool IsHeld;
	public bool IsReleased;
	public string ReleaseJudgement;
}
