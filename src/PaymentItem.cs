/*
 * Parses purchase offers from positional string arrays. PaymentItem reads columns 0 to 9, and
 * StarterPackItem reuses that parse and then reads columns 10 to 14 for free gifts, insurance
 * terms and start and end times. The StartePackItem property lets callers tell the two apart
 * through a PaymentItem reference. InsuranceOuter, InsuranceDetails and InsuranceUserDetails are
 * plain property bags for insurance data.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using System;

public class PaymentItem
{
    public string itemName;
    public int itemIdx;
    public double chips;
    public int newPrice;
    public string fbUrl;
    public bool[] levelsAllowed;
    public int oldPrice;
    public int twiceIsNicePkg;
    public bool bestDeal;
    public string description;

    #region VIRTUAL FUNCTION
    /// <summary>
    /// Static factory; the parsing lives in the instance toObject so StarterPackItem can run it on
    /// its own instance.
    /// </summary>
    public static PaymentItem ToObject(string[] jsonStr)
	{
		PaymentItem item = new PaymentItem();
		item.toObject(jsonStr);
		return item;
	}

	/// <summary>
	/// Column order is fixed: name, index, chips, new price, fbUrl, allowed levels, old price,
	/// best-deal flag, twice-is-nice package, description. A short array throws
	/// IndexOutOfRangeException, and bad numbers throw FormatException.
	/// </summary>
	public void toObject(string[] jsonStr)
	{
        itemName = jsonStr[0];
        itemIdx = Convert.ToInt32(jsonStr[1]);
        chips = Convert.ToDouble(jsonStr[2]);
        newPrice = Convert.ToInt32(jsonStr[3]);
        fbUrl = jsonStr[4];
        // Column 5 goes to Util.LevelParser with '&' as the separator, which yields the bool
        // array.
        levelsAllowed = Util.LevelParser(jsonStr[5], '&');
        oldPrice = Convert.ToInt32(jsonStr[6]);
        // Convert.ToBoolean accepts only "True" or "False" text in any case, so "1" or "yes"
        // throws FormatException.
        bestDeal = Convert.ToBoolean(jsonStr[7]);
        twiceIsNicePkg = Convert.ToInt32(jsonStr[8]);
        description = jsonStr[9].ToString();
	}

	#endregion

	#region ACCESSOR FUNCTION

	/// <summary>
	/// Base offers report false; StarterPackItem overrides this to return true.
	/// </summary>
	public virtual bool StartePackItem { get { return false; } }

	#endregion
}

#region INSURANCE BUY PARSING

public class InsuranceOuter
{
    public string product_id { get; set; }
    public int indx { get; set; }
    public double chips { get; set; }
    public int amt { get; set; }
    public string fb_url { get; set; }
    public int oamt { get; set; }
    /// <summary>
    /// Kept as raw JsonData, unlike the typed properties above.
    /// </summary>
    public JsonData InsuranceParam;
}
#endregion
	
#region INSURANCE STATUS 
public class InsuranceDetails
{
	public InsuranceDetails()
	{}

    /// <summary>
    /// Sets stl and itl and zeroes ig.
    /// </summary>
    public InsuranceDetails(double ip, ulong stl, ulong itl)
    {
        Util.Log("In constructor 1" + ip + "  " + stl + " " + itl + " ");
        this.ip = ip;
        this.stl = stl;
        this.itl = itl;
        this.ig = 0;
    }

    /// <summary>
    /// Sets ig and zeroes stl and itl.
    /// </summary>
    public InsuranceDetails(double ip, ulong ig)
    {
        Util.Log("In constructor 2" + ip + "  " + ig);
        this.ip = ip;
        this.ig = ig;
        this.itl = 0;
        this.stl = 0;
    }

	public double ip { get; set; }
	public ulong stl { get; set; }
	public ulong itl { get; set; }
	public ulong ig { get; set; }
}

public class InsuranceUserDetails
{
	public InsuranceUserDetails()
	{}

	public double ip { get; set; }
	public ulong ist { get; set; }
	public ulong itl { get; set; }
	public ulong ig { get; set; }
	public int iis { get; set; }
}

#endregion

#region STARTER PACK
public class StarterPackItem : PaymentItem {

	public int insuranceGames;
	public double insurancePercentage;
	public DateTime startTime;
	public DateTime endTime;
	public Dictionary<string , GiftConsumables> freeGiftMap = new Dictionary<string , GiftConsumables>();

	/// <summary>
	/// new hides PaymentItem.ToObject, so the static type named at the call site picks the parser;
	/// PaymentItem.ToObject on the same row yields a plain PaymentItem.
	/// </summary>
	public static new StarterPackItem ToObject(string[] jsonStr)
	{
		Util.Log("Starter Pack : " + jsonStr.ToString());
		StarterPackItem item = new StarterPackItem();
		item.toObject(jsonStr);

		// Column 10 lists gifts as key@json pairs joined by '&'; for example "rose@{"fc":2}" adds
		// key rose with fc 2. Entries that do not split into exactly two parts are skipped.
		string[] strSplit = jsonStr[10].Split(new char[] { '&' });
		for (int i = 0; i < strSplit.Length; i++)
		{
			string[] dataArr = strSplit[i].Split(new char[] { '@' });
			if(dataArr.Length == 2)
			{
				GiftConsumables fc = JsonMapper.ToObject <GiftConsumables> (dataArr[1]);
				// Dictionary.Add throws ArgumentException if two entries share the same trimmed
				// key.
				item.freeGiftMap.Add(dataArr[0].Trim() , fc); 
				Util.Log("gift map :"+dataArr[0] + " " + fc.fc);
			}
		}
		item.insuranceGames = Convert.ToInt32(jsonStr[11]);
		item.insurancePercentage = Convert.ToDouble(jsonStr[12]);
		// DateTime.Parse reads the text using the current culture, so the date order in columns 13
		// and 14 depends on the device locale.
		item.startTime = DateTime.Parse(jsonStr[13]);
		item.endTime = DateTime.Parse(jsonStr[14]);

		return item;
	}



    public override bool StartePackItem
    {
        get
        {
            return true;
        }
    }

}
#endregion
