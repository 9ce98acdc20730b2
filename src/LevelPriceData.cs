/*
 * Pairs a level number with the string row it was parsed from.
 */
using UnityEngine;
using System;
public class LevelPriceData 
{

	public uint level;
    public string[] prices;

	public static LevelPriceData ToObject(string[] jsonStr)
	{
		LevelPriceData item = new LevelPriceData();
		item.level = Convert.ToUInt32(jsonStr[0]);

		// prices holds the whole row, so prices[0] is the level text, not a price.
		item.prices = jsonStr;
		return item;
	}

	
}
