/*
 * Runs one tab button in a market tab strip. Load stores the tab and sets its label. Clicking a
 * tab that is not enabled shows its enabled look and sends LoadDisplayArea with the tab up the
 * hierarchy.
 */
using UnityEngine;
using DG.Tweening;

public class ButtonGroupController : MonoBehaviour {

	public UILabel tabName;

	public GameObject enabledTab;
	public GameObject disabledTab;
	
	public Color enabledTextColor;
	public Color disabledTextColor;

	private bool tabEnabled = false;
	private MarketTab tab;

	void Awake()
	{
		UIEventListener.Get(gameObject).onClick += ClickHandler;
	}
	
	void ClickHandler (GameObject go)
	{
		if( !tabEnabled ) 
		{
			EnableTab();
		}
	}
	
	public void Load(MarketTab Tab) {
		tab = Tab;
		tabName.text = Constants.MARKET_UI_TAB_NAMES[tab];
	}

	/// <summary>
	/// Passing false swaps only the visuals and leaves tabEnabled and the text colour unchanged.
	/// DisableTab resets both of these.
	/// </summary>
	public void EnableTab (bool enable){
		enabledTab.SetActive(enable);
		disabledTab.SetActive(!enable);
		if(enable)
		{
			tabEnabled = enable;
			tabName.color = enabledTextColor;
		}
	}
	public void EnableTab()
	{
		EnableTab(true);
		tabName.color = enabledTextColor;
		tabEnabled = true;
		SendMessageUpwards("LoadDisplayArea", tab);
	}

	public void changeToEnabledTextColor()
	{
		tabName.color = enabledTextColor;
	}
	
	public void DisableTab()
	{
		EnableTab( false );
		tabName.color = disabledTextColor;
		tabEnabled = false;
	}

}
