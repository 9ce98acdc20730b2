/*
 * Serializable data holders: LotteryDetails keeps the start date, end date and prize as strings,
 * and LotteryLeader keeps one leaderboard entry read through getters.
 */
using LitJson;
using System;
using UnityEngine;

[Serializable]
public class LotteryDetails
{
	public string mLotteryStartDate = null;
	public string mLotteryEndDate = null;
	public string mLotteryPrize = null;
	
	public LotteryDetails() {
	}
}

[Serializable]
public class LotteryLeader
{
	public string nm;
	public uint lvl;
	public int nt;
	public ulong rk;public string pic;
	
	public LotteryLeader(){	
	}
	
	/// <summary>
	/// The parameters come in the order name, tickets, level, rank, url, which differs from the
	/// order the fields are declared in.
	/// </summary>
	public LotteryLeader(string name, int nooftickets, uint level, ulong rank, string url) {
		this.nm = name;
		this.nt = nooftickets;
		this.lvl = level;
		this.rk = rank;
        this.pic = url;
	}
	
	public string GetName() {
		return nm;
	}
	
	public uint GetLevel() {
		return lvl;
	}
	
	public int GetNumberOfTickets() {
		return nt;
	}
	
	public ulong GetRank() {
		return rk;
	}

    public string GetImage()
    {
        return pic;
    }
}
