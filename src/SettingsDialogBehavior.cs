/*
 * Drives the settings popup: sound, music and vibration toggles, a back button, a login/logout
 * button and a child block of support and account fields. Awake sets the login button text. Start
 * wires the buttons, matches the toggle sprites to the GameManager settings and adds the child
 * block. Clicks go through HandleSettingsClick by GameObject name, and ClosePopup slides the popup
 * away before destroying it.
 */
#pragma warning disable 649 // Assigned through the editor.
using Facebook.Unity;
using UnityEngine;

public class SettingsDialogBehavior : MonoBehaviour
{

	public UIButton soundButton;
	public UIButton musicButton;
	public UIButton vibrationButton;
	public UIButton settingsMenuBackButton;
	public UIButton fbLogOut;
	public UILabel versionNo;
	public UILabel logoutText;
	public GameObject unchangedFieldsPrefabs;
	//The cs and account fields that do not change
	public GameObject unchangedFieldsContainer;
	public SettingsUI mSettings;
	// Use this for initialization
	void Start()
	{
		UIEventListener.Get(soundButton.gameObject).onClick += HandleSettingsClick;
		UIEventListener.Get(musicButton.gameObject).onClick += HandleSettingsClick;
		UIEventListener.Get(settingsMenuBackButton.gameObject).onClick += HandleSettingsClick;
		// Vibration and logout buttons are optional in the prefab and are wired only when
		// assigned.
		if (vibrationButton != null)
		{
			UIEventListener.Get(vibrationButton.gameObject).onClick += HandleSettingsClick;
		}
		if (fbLogOut != null)
		{
			UIEventListener.Get(fbLogOut.gameObject).onClick += HandleSettingsClick;
		}

		updateButtonStates();
		LoadCsAndAccountFields();
		versionNo.text = "Version 1.26";
	}

	/// <summary>
	/// Instantiates the support/account prefab under its container and hands it mSettings, which
	/// its support button needs to deactivate the panel.
	/// </summary>
	private void LoadCsAndAccountFields()
	{
		GameObject statsInfoFields = NGUITools.AddChild(unchangedFieldsContainer, unchangedFieldsPrefabs);
		statsInfoFields.GetComponent<SettingsUnchangedFieldsController>().mSettings = mSettings;
		statsInfoFields.transform.parent = unchangedFieldsContainer.transform;
		statsInfoFields.transform.localPosition = new Vector3(0, 0, 0);
	}

	/// <summary>
	/// Flips the sprite only for settings that are off. Because ChangeSprite toggles rather than
	/// sets, the sprite matches the setting only when each button starts on a sprite other than
	/// off_btn.
	/// </summary>
	void updateButtonStates()
	{
		if (!GameManager.Instance.PlaySound)
		{
			ChangeSprite(soundButton.gameObject);
		}
		if (!GameManager.Instance.PlayMusic)
		{
			ChangeSprite(musicButton.gameObject);
		}
		if (!GameManager.Instance.PlayVibration && vibrationButton != null)
		{
			ChangeSprite(vibrationButton.gameObject);
		}
	}

	/// <summary>
	/// Toggles the button's normalSprite: off_btn becomes on_btn, and any other name becomes
	/// off_btn.
	/// </summary>
	void ChangeSprite(GameObject button)
	{
		if (button.GetComponent<UIButton>().normalSprite == "off_btn")
		{
			button.GetComponent<UIButton>().normalSprite = "on_btn";
		}
		else
		{
			button.GetComponent<UIButton>().normalSprite = "off_btn";
		}
	}

	void Awake()
	{
		if (logoutText != null)
		{
			if (LoginManager.Instance.LoginNetwork == LoginType.FB)
			{
				logoutText.text = "LOGOUT FROM FACEBOOK";
			}
			else
			{
				logoutText.text = "LOGIN WITH FACEBOOK";
			}
		}
	}

	/// <summary>
	/// Matches on GameObject names, so a button renamed in the prefab no longer reaches any case.
	/// Each toggle flips its sprite and its GameManager setting together, and the music toggle also
	/// tells SoundManager.
	/// </summary>
	public void HandleSettingsClick(GameObject go)
	{
		switch (go.name)
		{
			case "sound_button":
				ChangeSprite(go);
				GameManager.Instance.PlaySound = !GameManager.Instance.PlaySound;
				break;
			case "music_button":
				ChangeSprite(go);
				GameManager.Instance.PlayMusic = !GameManager.Instance.PlayMusic;
				SoundManager.Instance.PlayMusic(GameManager.Instance.PlayMusic);
				break;
			case "vibration_button":
				ChangeSprite(go);
				GameManager.Instance.PlayVibration = !GameManager.Instance.PlayVibration;
				break;
			case "settings_menu_back_but":
				if (LobbySceneBtnBehavior.GetLotteryIconParticleSystem() != null)
				{
					LobbySceneBtnBehavior.GetLotteryIconParticleSystem().Play();
				}
				mSettings.DeactivatePanel();
				break;
			// For LoginType.FB users, logo logs out, resets the server time preference to 0 and
			// loads the loading scene. Other users go to MigrationManager.checkMigrate(0). Both
			// paths then deactivate the panel.
			case "logo":
				if (LoginManager.Instance.LoginNetwork == LoginType.FB)
				{
					FB.LogOut();
					Util.SetPreferenceAsLong(Globals.SERVER_TIME_PREF, 0L);
					Application.LoadLevel("loading");
				}
				else
				{
					MigrationManager.Instance.checkMigrate(0);
				}
				mSettings.DeactivatePanel();
				break;
		}
	}

	public void Destroy()
	{
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Tweens the popup to x 500 over 0.25 seconds, then calls the public Destroy method by name
	/// through a one-shot EventDelegate. Renaming Destroy would stop the popup from being removed.
	/// </summary>
	public void ClosePopup()
	{
		EventDelegate onFinish = new EventDelegate(this, "Destroy");
		onFinish.oneShot = true;
		TweenPosition.Begin(this.gameObject, 0.25f, new Vector3(500f, 0f, 0f)).onFinished.Add(onFinish);
	}
}
