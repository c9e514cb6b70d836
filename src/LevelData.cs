using System;

/// <summary>
/// One level's progress in the save: passed is the best percent, time and drops the bests.
/// </summary>
[Serializable]
public class LevelData
{
	public bool locked = true;
	public bool dropGot;
	public bool clockGot;
	public int passed;
	public float time;
	public int drops;
	public int starts;
}
