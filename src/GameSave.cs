/*
 * Holds the player's lasting progress and settings, and turns them to and from a flat byte array.
 * ToByteArray writes each field in a fixed order, then a level count and one record per level.
 * FromByteArray reads them back in that same order onto a fresh GameSave, so levels absent from
 * the data keep the constructor's defaults. A field added or moved must change in both methods
 * alike.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Everything the game keeps between runs. SaveSystem mirrors it into PlayerPrefs and sends
/// ToByteArray to the cloud.
/// </summary>
[Serializable]
public class GameSave
{
	public string timestamp = "";
	public int steps;
	public int stepsWithoutCrash;
	public int stepsWithoutCrashMax;
	public int jumps;
	public int language;
	public bool musicEnabled = true;
	public bool shotsEnabled = true;
	public DateTime ratePopupRemindTime;
	public float energyPoints = LevelGameManager.kEnergyMaxByTime;
	public DateTime energyLastUpdated = DateTime.Now;
	public bool premium;
	public Dictionary<int, LevelData> levelsData = new Dictionary<int, LevelData>();

	public GameSave()
	{
		// Every level, the tutorial first; the tutorial and level 1 start open.
		for (int i = 0; i <= (int)LevelGameManager.AllLevels.LEVEL_12; i++)
			levelsData.Add(i, new LevelData { locked = i > 1 });
	}

	public static byte[] ToByteArray(GameSave s)
	{
		var stream = new MemoryStream();
		var w = new BinaryWriter(stream);
		w.Write(s.timestamp);
		w.Write(s.steps);
		w.Write(s.stepsWithoutCrash);
		w.Write(s.stepsWithoutCrashMax);
		w.Write(s.jumps);
		w.Write(s.language);
		w.Write(s.musicEnabled);
		w.Write(s.shotsEnabled);
		// Dates go out as the Int64 from ToBinary, which keeps their Kind, and FromBinary restores
		// them.
		w.Write(s.ratePopupRemindTime.ToBinary());
		w.Write(s.energyPoints);
		w.Write(s.energyLastUpdated.ToBinary());
		w.Write(s.premium);
		// The count comes first so the reader knows how many level records follow; each record is
		// 23 bytes: a 4-byte key, three bools, three ints and a float.
		w.Write(s.levelsData.Count);
		foreach (KeyValuePair<int, LevelData> ld in s.levelsData)
		{
			w.Write(ld.Key);
			w.Write(ld.Value.locked);
			w.Write(ld.Value.dropGot);
			w.Write(ld.Value.clockGot);
			w.Write(ld.Value.passed);
			w.Write(ld.Value.time);
			w.Write(ld.Value.drops);
			w.Write(ld.Value.starts);
		}
		w.Flush();
		return stream.ToArray();
	}

	public static GameSave FromByteArray(byte[] data)
	{
		var r = new BinaryReader(new MemoryStream(data));
		var s = new GameSave();
		s.timestamp = r.ReadString();
		s.steps = r.ReadInt32();
		s.stepsWithoutCrash = r.ReadInt32();
		s.stepsWithoutCrashMax = r.ReadInt32();
		s.jumps = r.ReadInt32();
		s.language = r.ReadInt32();
		s.musicEnabled = r.ReadBoolean();
		s.shotsEnabled = r.ReadBoolean();
		s.ratePopupRemindTime = DateTime.FromBinary(r.ReadInt64());
		s.energyPoints = r.ReadSingle();
		s.energyLastUpdated = DateTime.FromBinary(r.ReadInt64());
		s.premium = r.ReadBoolean();
		for (int n = r.ReadInt32(); n > 0; n--)
		{
			// The initializer reads the fields in written order, since C# evaluates them left to
			// right; the indexer replaces the constructor's entry for that key.
			s.levelsData[r.ReadInt32()] = new LevelData {
				locked = r.ReadBoolean(), dropGot = r.ReadBoolean(), clockGot = r.ReadBoolean(),
				passed = r.ReadInt32(), time = r.ReadSingle(), drops = r.ReadInt32(), starts = r.ReadInt32() };
		}
		return s;
	}
}
