/*
 * Fills one account option panel from a MigrateInfo: name, level, chips abbreviated to five
 * characters, and a picture loaded by a coroutine.
 */
using UnityEngine;

public class MigrateOptionController : MonoBehaviour {
	/// <summary>
	/// Plain data for one account option.
	/// </summary>
	public class MigrateInfo {
		public string name;
		public ulong level;
		public double chips;
		public string pic;
	}

	public UILabel name;
	public UILabel level;
	public UITexture pic;
	public UILabel chips;

	public void UpdateFields(MigrateInfo info) {
		name.text = info.name;
		level.text = info.level.ToString();
		chips.text = Util.GetAbbreviatedValueForAmount(info.chips,5, true, true);
		
		StartCoroutine(CommonBehavior.Instance.LoadPicToUITexure(info.pic, pic));
	}
}
