/*
 * Per-level settings built from one positional row of eight strings.
 */
using UnityEngine;
using System;
public class LevelData 
{
    public uint level;
    public string title;
    public double startingBal;
	public double bootAmount;
	public double maxChaal;
	public double potLimit;
	public double maxDailyInviteChips;
	public double maxDailyBonus;

	/// <summary>
	/// Expects at least eight entries: index 0 is the level, 1 to 6 are the numeric limits in field
	/// order, and 7 is the title. A shorter array throws IndexOutOfRangeException, and non-numeric
	/// text throws FormatException.
	/// </summary>
	public static LevelData ToObject(string[] jsonStr)
	{
		LevelData item = new LevelData();
        item.level = Convert.ToUInt32(jsonStr[0]);
        item.startingBal = Convert.ToDouble(jsonStr[1]);
        item.bootAmount = Convert.ToDouble(jsonStr[2]);
        item.maxChaal = Convert.ToDouble(jsonStr[3]);
        item.potLimit = Convert.ToDouble(jsonStr[4]);
        item.maxDailyInviteChips = Convert.ToDouble(jsonStr[5]);
        item.maxDailyBonus = Convert.ToDouble(jsonStr[6]);
        item.title = jsonStr[7];
		return item;
	}
}
