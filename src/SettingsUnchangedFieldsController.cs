/*
 * Shows the account uid and the device id, and handles the customer support, privacy policy and
 * terms buttons. The creator must set mSettings before a support click, because that path
 * deactivates the settings panel.
 */
#pragma warning disable 649 // Assigned through the editor.
using UnityEngine;

public class SettingsUnchangedFieldsController : MonoBehaviour
{
	public UIButton customerSupportButton;
	public UIButton privacyPolicyButton;
	public UIButton tosButton;
	public UILabel accountInfoLabel;
	public UILabel deviceInfoLabel;
	public GameObject csPrefab;
	public SettingsUI mSettings;

	// Use this for initialization
	void Start()
	{
		UIEventListener.Get(customerSupportButton.gameObject).onClick += HandleClick;
		UIEventListener.Get(privacyPolicyButton.gameObject).onClick += HandleClick;
		UIEventListener.Get(tosButton.gameObject).onClick += HandleClick;
		updateAccountAndDeviceInfo();

	}

	private void updateAccountAndDeviceInfo()
	{
		accountInfoLabel.text = GameManager.Instance.GetUser().uid;
		deviceInfoLabel.text = PlatformGlobals.DeviceId;
	}

	/// <summary>
	/// Buttons are told apart by GameObject name. cs_button deactivates the settings panel and
	/// opens the support prefab under PopupPanel, or under UI Root when PopupPanel is not found.
	/// The other two open their pages through Application.OpenURL.
	/// </summary>
	public void HandleClick(GameObject go)
	{
		switch (go.name)
		{
			case "cs_button":
				mSettings.DeactivatePanel();
				GameObject root = GameObject.Find("PopupPanel");
				if (!root)
				{
					root = GameObject.Find("UI Root");
				}

				GameObject popup = NGUITools.AddChild(root, csPrefab);
				popup.transform.parent = root.transform;
				popup.transform.localPosition = new Vector3(0, 0, 0);
				break;
			case "pp_button":
				Application.OpenURL("http://studio.example/privacy-policy.html");
				break;
			case "tos_button":
				Application.OpenURL("http://studio.example/terms-of-service.html");
				break;
		}
	}
}
