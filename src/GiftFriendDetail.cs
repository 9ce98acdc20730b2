/*
 * Shows one selectable seat in the gift recipient picker, with a name label, a picture and a tint
 * that marks selection. UpdatePlayerDetail only stores the player. The name and picture are drawn
 * when the object is next enabled. Clicks toggle isActive, which isSelected and ActivePlayer
 * report back to the picker.
 */
using UnityEngine;

public class GiftFriendDetail : MonoBehaviour
{
	private const float TINT_TRANSPARENCY = 0.75f;

	public UILabel friendName;

	public UITexture playerPic;

	public UISprite activeTint;

	private Player playerDetail;

	private bool isActive;

	public void UpdatePlayerDetail(Player pl, bool enable = true)
	{
		// Players with seatPos -1 are ignored, so the previously stored player stays in place. The
		// enable parameter is not read.
		if (pl.seatPos != -1)
		{
			this.playerDetail = pl;
		}
	}

	private void OnEnable()
	{
		// The tint alpha is set back to 0.75 on every enable, before the content loads.
		this.activeTint.GetComponent<UIWidget>().alpha = TINT_TRANSPARENCY;
		this.LoadPlayerContent();
	}

	private void LoadPlayerContent()
	{
		if (this.playerDetail != null)
		{
			// The local player is labelled Me instead of by name.
			if (this.playerDetail.uid == GameManager.Instance.GetGame().playerMe.uid)
			{
				this.friendName.text = "Me";
			}
			else
			{
				this.friendName.text = this.playerDetail.name;
			}
			base.StartCoroutine(CommonBehavior.Instance.LoadPicToUITexure(this.playerDetail.pic, this.playerPic, 0, null));
		}
	}

	public bool isSelected()
	{
		if (this.isActive)
		{
			return true;
		}
		return false;
	}

	public string ActivePlayer()
	{
		if (this.isSelected())
		{
			// Unselected entries return null, which the picker uses to leave them out of the
			// recipient list.
			return this.playerDetail.uid;
		}
		return null;
	}

	public void ResetInfo()
	{
		this.isActive = false;
		this.activeTint.gameObject.SetActive(this.isActive);
	}

	public void ActivateFriend()
	{
		this.activeTint.gameObject.SetActive(true);
		this.isActive = true;
	}

	public void HandleFriendClick()
	{
		if (this.isActive)
		{
			this.isActive = false;
			this.activeTint.gameObject.SetActive(this.isActive);
		}
		else
		{
			this.isActive = true;
			this.activeTint.gameObject.SetActive(this.isActive);
		}
	}
}
