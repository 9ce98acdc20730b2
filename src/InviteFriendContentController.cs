using UnityEngine;

public class InviteFriendContentController : MonoBehaviour
{
	public UILabel name;
	public UISprite tickSprite;
	public UIButton selectButton;
	public UITexture pic;
	
	private bool selectAllOption;
	
	public string element;
	private bool isUid;
	//element holds the uid for game friends, otherwise the invite token. isUid tells which of the two it is.
	
	private Color textBlue = new Color(0f, 0.825f, 1f, 1f);
	private UIButton selectAllButton;

	

	void Update()
	{
		//check if we are visible
		if(gameObject.GetComponentInParent<UIPanel>().IsVisible(gameObject.GetComponent<UIWidget>()) && !isVisible && !isUid)
		{
			isVisible = true;
		}
		
		if(gameObject.name != "select_all" && !isUid && isVisible && !gameObject.GetComponentInParent<UIPanel>().IsVisible(gameObject.GetComponent<UIWidget>()))
		{
			isVisible = false;
			UIScrollView sv = gameObject.GetComponentInParent<UIScrollView>();
			if(sv != null)
			{
				if (sv.currentMomentum.y > 0  && InviteFriendsManager.Instance.MovementIndexTop < InviteFriendsManager.Instance.InvitableFriendsLength - 5)
				{
					InviteFriendsManager.Instance.MovementIndexTop++;
					InviteFriendsManager.Instance.MovementIndexBottom--;
				}
				else if(InviteFriendsManager.Instance.MovementIndexBottom < InviteFriendsManager.Instance.InvitableFriendsLength - 5)
				{
					InviteFriendsManager.Instance.MovementIndexBottom++;
					InviteFriendsManager.Instance.MovementIndexTop--;
				}
			}
		}
	}

	private bool isVisible = false;
	
	void Start()
	{
		if(gameObject.name == "select_all")
		{
			element = "all";
		}
		else
		{
			UIEventListener.Get(selectButton.gameObject).onClick += SelectOption;
		}
	}
	
	//Just split the string before caps to display the name in two lines. Since Name contains a part of screen width, the text is extending.
	private string SplitByCaps(string name)
	{
		string modName = name[0].ToString();
		for(int i=1;i < name.Length; i++)
		{
			if(name[i].ToString().ToUpper() == name[i].ToString())
			{
				modName += " ";
			}
			
			modName += name[i].ToString();
		}
		
		return modName;
	}
	
	public void LoadData(string uName, string picUrl, string Element, bool IsUid, UIButton selectAll)
	{
		name.text = SplitByCaps(uName);
		StartCoroutine (CommonBehavior.Instance.LoadPicToUITexure(picUrl, pic));
		element = Element;
		isUid = IsUid;
		selectAllButton = selectAll;
		// Rows are recreated while scrolling, so the selection state is taken from
		// InviteFriendsManager keyed by element rather than held by the row.
		checkIsSelected();
	}
	
	private void checkIsSelected()
	{
		//this is called when the scroll view is continuously created or recreated. We need to remember what was already selected or deselected. This function checks
		//the selected value of each prefab instance from the wrapper contentManager script. Else turns off the tick and changes color to Deselected
		
		if(!InviteFriendsManager.Instance.CheckisSelectedValue(element))
		{
			DeselectThisOption();
		}	
		else
		{
			SelectThisOption();
		}	
	}
	
	private void SelectOption(GameObject go)
	{
		if(tickSprite.gameObject.activeSelf)
		{
			DeselectThisOption();
		}
		else
		{
			SelectThisOption();
		}
	}
	
	public void SelectThisOption()
	{
		tickSprite.gameObject.SetActive(true);
		name.color = Color.white;
		// The manager's state and the parent's uid or token list are updated together. The parent
		// must handle the four messages sent upwards.
		InviteFriendsManager.Instance.ChangeisSelectValue(element, true);
		
		if(isUid)
		{
			SendMessageUpwards("AddUidToList", element);
		}
		else
		{
			SendMessageUpwards("AddTokenToList", element);
		}
	}
	
	public void DeselectThisOption()
	{
		tickSprite.gameObject.SetActive(false);
		name.color = textBlue;
		InviteFriendsManager.Instance.ChangeisSelectValue(element, false);
		
		if(isUid)
		{
			SendMessageUpwards("RemoveUidFromList", element);
		}
		else
		{
			SendMessageUpwards("RemoveTokenFromList", element);
		}
	}
	
	/// <summary>
	/// isUid is overwritten before toggling, so select_all reports its "all" element as a uid or a
	/// token depending on the tab.
	/// </summary>
	public void SelectAllTapped(bool IsGameFriends)
	{
		isUid = IsGameFriends;
		SelectOption(selectButton.gameObject);
	}
	
	public void DestoryMe()
	{
		if(gameObject.name != "select_all")
		{
			Destroy(gameObject);
		}
	}
}
