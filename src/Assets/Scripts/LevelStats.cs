/*
 * Counts what was collected in a level and times it; StopTimer measures from StartTimer using
 * Time.time, which scales with Time.timeScale, so frozen time is not counted.
 */
using System;
using UnityEngine;

public class LevelStats
{
	public int infotrons;
	public int floppies;
	public int scissors;
	public int electrons;
	public TimeSpan elapsed;
	public int stars;
	float timeStart;

	public void StartTimer()
	{
		timeStart = Time.time;
	}

	public void StopTimer()
	{
		elapsed = TimeSpan.FromSeconds(Time.time - timeStart);
	}

	public void CopyFrom(LevelStats another)
	{
		infotrons = another.infotrons;
		floppies = another.floppies;
		scissors = another.scissors;
		electrons = another.electrons;
		elapsed = another.elapsed;
		timeStart = another.timeStart;
		stars = another.stars;
	}
}
