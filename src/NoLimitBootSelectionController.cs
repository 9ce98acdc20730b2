/*
 * Shows a popup of up to four no-limit boot choices read from two runtime flags and lets the
 * player pick one. Start fills the buttons. Boot amounts and their minimum balances are both
 * parsed in reverse order, and each choice is locked when the user's current chips are below its
 * minimum. SetUI then hides spare buttons, or picks a single choice at once. Tapping a choice
 * either stores the boot and broadcasts the table-load call or opens the buy-chips market; both
 * paths destroy the popup, and tapping the overlay also destroys it.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;

public class NoLimitBootSelectionController : MonoBehaviour
{
	#region Private variables

	public GameObject overlay;

	public UILabel title;

	public string GameTypeSelected = "nolimits";

	/// <summary>
	/// Capped at four because Awake wires exactly four buttons; PopulateData replaces this value
	/// with the parsed count.
	/// </summary>
	private int numOfOptionsinUI = 4;

	private double[] bootAmounts;

	/// <summary>
	/// Maps each shown boot amount to the chips needed to enter it; filled once by
	/// GetNoLimitTableMinBalance.
	/// </summary>
	Dictionary<double, double> bootToMinBalanceDict = new Dictionary<double, double> ();

	[System.Serializable]
	public class ChoiceElement
	{
		public UIButton choiceButton;
		public UILabel amount;
		public UISprite lockImage;
		/// <summary>
		/// Set in PopulateData; CheckEntryCondition reads it to choose the table-load path or the
		/// buy-chips path.
		/// </summary>
		public bool canEnter;
	}

	public ChoiceElement[] elements;

	#endregion

	#region Monobehaviour functions

	void Awake(){
		// Wires indices 0 to 3 directly, so elements needs at least four entries; HandleClick then
		// routes each tap by button name.
		UIEventListener.Get (elements [0].choiceButton.gameObject).onClick += HandleClick;
		UIEventListener.Get (elements [1].choiceButton.gameObject).onClick += HandleClick;
		UIEventListener.Get (elements [2].choiceButton.gameObject).onClick += HandleClick;
		UIEventListener.Get (elements [3].choiceButton.gameObject).onClick += HandleClick;
		UIEventListener.Get (overlay.gameObject).onClick += ClickHandler;
	}
	// Use this for initialization
	void Start ()
	{
		PopulateData ();
		StatsManager.Instance.LogCountStats ("flow",
			                                   GameTypeSelected,
			                                   "bootselection",
			                                   "view",
			                                   string.Empty, string.Empty,
			                                   0, 0, 0, 0);
	}

	#endregion

	#region private functions

	private void PopulateData ()
	{
		bootAmounts = GetNoLimitBootAmounts ();
		// Only the first four parsed amounts get shown, and those are the last four in the flag.
		// Example: "10,20,50,100,500" parses to 500,100,50,20,10 and shows 500,100,50,20.
		numOfOptionsinUI = bootAmounts.Length;
		if(numOfOptionsinUI > 4){
			numOfOptionsinUI = 4;
		}
		// Must come after the parse and the cap, because it keys the dictionary by bootAmounts[i]
		// for each i below numOfOptionsinUI.
		GetNoLimitTableMinBalance ();
		for (int i = 0; i < numOfOptionsinUI; i++) {
			elements [i].amount.text = Util.GetAbbreviatedValueForAmount (bootAmounts [i], 5, true, true);
			// Example: with a minimum of 2000 for a boot of 100, a user holding 1500 chips sees
			// the lock, and a tap opens the market dialog.
			if (GameManager.Instance.GetUser ().ChipsCur >= bootToMinBalanceDict [bootAmounts [i]]) {
				elements [i].lockImage.gameObject.SetActive (false);
				elements [i].canEnter = true;
			} else {
				elements [i].lockImage.gameObject.SetActive (true);
				elements [i].canEnter = false;
			}
		}
		SetUI ();
	}

	private void SetUI(){
		// If there is only one element set, call it as clicked automatically
		if (numOfOptionsinUI == 1) {
			// CheckEntryCondition closes the popup in either branch, so a single choice is never
			// shown; the widget alpha is left untouched on this path.
			CheckEntryCondition (0);
		} else {
			// Hides the buttons past the parsed count; for example, two options hide elements 2
			// and 3.
			for (int i = numOfOptionsinUI; i < 4; i++) {
				elements[i].choiceButton.gameObject.SetActive(false);
			}
			if(numOfOptionsinUI == 3){
				// With three buttons the middle one is centred at x 0; with two, element 1 moves
				// to x 55 beside element 0.
				Vector3 pos = elements[1].choiceButton.gameObject.transform.localPosition;
				pos.x = 0f;
				elements[1].choiceButton.gameObject.transform.localPosition = pos;
			}
			if(numOfOptionsinUI == 2){
				Vector3 pos = elements[1].choiceButton.gameObject.transform.localPosition;
				pos.x = 55.0f;
				elements[1].choiceButton.gameObject.transform.localPosition = pos;
			}
			// The popup is made visible only on this multi-choice path.
			gameObject.GetComponent<UIWidget>().alpha = 1.0f;
		} 
	}

	private void GetNoLimitTableMinBalance(){
		char[] delimiters = new char[] { ',', ';' };
		JsonData values = RuntimeManager.Instance.GetFlag ("new_nl_min_balances");
		if(values != null){
			string str = values.ToString();
			// Splitting on commas or semicolons and dropping empty entries allows either separator
			// and trailing delimiters.
			string[] strArray =  str.Split(delimiters, System.StringSplitOptions.RemoveEmptyEntries);  
			for (int i = 0; i < numOfOptionsinUI; i++) {
				// Reads from the end, as GetNoLimitBootAmounts does, so minimum i pairs with boot
				// i. Dictionary.Add throws if two shown boot amounts are equal.
				bootToMinBalanceDict.Add(bootAmounts[i], double.Parse(strArray[strArray.Length-1-i]));
			}
		}
	}

	private double[] GetNoLimitBootAmounts()
	{
		char[] delimiters = new char[] { ',', ';' };
		JsonData values = RuntimeManager.Instance.GetFlag ("new_nl_boot_amt");
		if(values != null) {
			string str = values.ToString();
			string[] strArray =  str.Split(delimiters, System.StringSplitOptions.RemoveEmptyEntries); 
			double[] decimal_array = new double[strArray.Length]; 
			for(int j = 0; j < strArray.Length; j++) 
				decimal_array[j] = Convert.ToDouble(strArray[strArray.Length-1-j]);
			return decimal_array;
		}
		return null;
	}

	public void HandleClick(GameObject go)
	{
		// Button objects named choice_1 to choice_4 map to element indices 0 to 3; any other name
		// does nothing.
		switch (go.name) {
			case "choice_1" :
				CheckEntryCondition(0);
				break;
			case "choice_2" :
				CheckEntryCondition(1);
				break;
			case "choice_3" :
				CheckEntryCondition(2);
				break;
			case "choice_4" :
				CheckEntryCondition(3);
				break;
		}
	}

	private void CheckEntryCondition (uint elementNumber)
	{
		if (elements [elementNumber].canEnter) {
			// Stored as the double's default string form; for example, 100 becomes "100".
			GameManager.Instance.selectedNoLimitBoot = bootAmounts [elementNumber].ToString ();

			// Asks the UserListener receivers to run the configured table-load method, which can
			// then read the stored boot.
			GameManager.Instance.GeneralBroadcaster("UserListener", GameManager.Instance.LoadTableMethodName);

			StatsManager.Instance.LogCountStats ("flow",
			                                     GameTypeSelected,
				                                 "boot",
			                                     "tap",
			                                     string.Empty, string.Empty,
			                                     bootAmounts [elementNumber], 0, 0, 0);
			ClosePopup();
		} else {
			// Records that the out-of-chips prompt came from boot selection; the same value is
			// cast and sent in the stat below.
			GameManager.Instance.OORType = OORTrigger.BOOTSELECTION;
			GameManager.Instance.ShowMarketDialog ("Not enough chips! You need atleast "+ Util.GetAbbreviatedValueForAmount (bootToMinBalanceDict [bootAmounts [elementNumber]], 5, true, true), true, MarketTab.BUYCHIPSTAB);

			StatsManager.Instance.LogCountStats ("flow", 
				GameManager.Instance.GetLoadedLevelName (), 
				"oor", 
				"buychips", 
				"view", 
				string.Empty, (int)GameManager.Instance.OORType, 
				bootAmounts [elementNumber], 0, 0);

			// Same tap stat as the entry path, but with 1 in place of 0, marking a tap on a locked
			// boot.
			StatsManager.Instance.LogCountStats ("flow",
			                                     GameTypeSelected,
			                                     "boot",
			                                     "tap",
			                                     string.Empty, string.Empty,
			                                     bootAmounts [elementNumber], 1, 0, 0);
			ClosePopup ();
		}
	}

	private void ClickHandler (GameObject go)
	{
		// A tap anywhere on the overlay dismisses the popup without choosing.
		ClosePopup ();
	}

	public void ClosePopup ()
	{
		Destroy (this.gameObject);
	}

	public void SetGameTypeOfTheSelector(string gameName)
	{
		// Start logs GameTypeSelected, so this must run before Start for the view stat to carry
		// the new game name.
		GameTypeSelected = gameName;
		title.text = Constants.GAME_TYPE_NAMES[gameName] + " - Select Boot Amount";
	}

	#endregion
}
