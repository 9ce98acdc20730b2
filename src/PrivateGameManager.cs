/*
 * Keeps the settings of a private table (boot amount, max chaal, pot limit, level, admin details)
 * on one persistent scene object, reached through the lazily found Instance. Starting a game and
 * showing the hardgate dialog are not done on the spot: StartGame and TriggerFBHardgateDialog only
 * set flags, and Update turns them into coroutines on a later frame. A game start takes priority
 * over the dialog. The stake, warning and hardgate dialogs are created from prefab fields under
 * "PopupPanel", with "UI Root" as a fallback. GameInfoCompletedCallback moves the game-change
 * animation from the info-wait state to dealing cards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;


public class PrivateGameManager : MonoBehaviour
{
	/// <summary>
	/// Field names must match the JSON keys, because JsonMapper maps them by name.
	/// </summary>
	private class GameData
	{
		public string gid;
		public double ba;
		public double mc;
		public double tp;
		public string gt;
		public int lvl;
		public string an;
		public string ap;
		public string am;

		public static GameData ToObject(JsonData gameData)
		{
			// A null input gives an empty GameData, with default field values, rather than null.
			if (gameData == null)
			{
				return new GameData();
			}

			GameData pgd =  JsonMapper.ToObject<GameData>(gameData.ToJson());
			return pgd;
		}
	}

	public TableEditDialogBehaviour stakeSettings;

	public TableEditDialogBehaviour noVariation_stakeSettings;

	public StakesHighWarningBehaviour warningBehavior;

	public FBHardGateDialogBehavior hardgateBehavior;

	public bool FirstLoad
	{
		get
		{
			return isFirstLoad;
		}
		
		set
		{
			isFirstLoad = value;
		}
	}	

	private double bootAmount;
	private double maxChaal;
	private double potLimit;
	private int gameLevel;
	private string privateGameObj = string.Empty;
	private bool isPrivateGame;	
	private bool isCreator;	
	private bool isReloadInProgress;
	private bool isPrivateBGLoaded = false;
	private string gameType = string.Empty;
	private Sprite privateTableSprites;

	private string currAdminName = string.Empty;
	private string currAdminPic = string.Empty;
	private bool isFirstLoad = true;
	private string adminMsg = string.Empty;
	/// <summary>
	/// Read and written through GameChangeState, whose setter logs each transition from the old
	/// state to the new one.
	/// </summary>
	private GameChangeAnimState gameChangeAnimState;
	
	public GameChangeAnimState GameChangeState
	{
		get
		{
			return gameChangeAnimState;
		}
		
		set
		{
			Util.Log("Game Change Animation State From : " + gameChangeAnimState.ToString() + " to : " + value.ToString());
			gameChangeAnimState = value;
		}
	}
	
	public string AdminPic
	{
		get
		{
			return currAdminPic;
		}
		
		set
		{
			currAdminPic = value;
		}
	}
	
	public string AdminName
	{
		get
		{
			return currAdminName;
		}
		
		set
		{
			currAdminName = value;
		}
	}
	
	public string AdminMsg
	{
		get
		{
			return adminMsg;
		}
		
		set
		{
			adminMsg = value;
		}
	}
	
	private static PrivateGameManager instance;
	
	private bool isSelectStakesLocked;
	
	public bool SelectStakesLocked
	{
		get
		{
			return isSelectStakesLocked;
		}
		
		set
		{
			isSelectStakesLocked = value;
		}
	}
	
	public bool ReloadInProgress
	{
		get
		{
			return isReloadInProgress;
		}
		
		set
		{
			isReloadInProgress = value;
		}
	}
	
	public double BootAmount
	{
		get
		{
			return bootAmount;
		}

		set
		{
			bootAmount = value;
		}
	}
	
	public double MaxChaal
	{
		get
		{
			return maxChaal;
		}
		
		set
		{
			maxChaal = value;
		}
	}

	public double PotLimit
	{
		get
		{
			return potLimit;
		}

		set
		{
			potLimit = value;
		}
	}

	public int GameLevel
	{
		get
		{
			return gameLevel;
		}
		set
		{
			gameLevel = value;
		}
	}

	public string PrivateGameObj
	{
		get
		{
			return privateGameObj;
		}
		set
		{
			privateGameObj = value;
		}
	}

	public bool Creator
	{
		get
		{
			return isCreator;
		}
		set
		{
			isCreator = value;
		}
	}

	public bool PrivateGame
	{
		get
		{
			return isPrivateGame;
		}
		set
		{
			isPrivateGame = value;
		}
	}
	
	private void Awake()
	{
		DontDestroyOnLoad(this);
	}
	
	public static PrivateGameManager Instance
	{
		get
		{
			// Found lazily in the scene on first use. If no such object exists, a warning is
			// logged and null is returned, so callers get null until one is present.
			if (instance == null)
			{
				PrivateGameManager obj = (PrivateGameManager)FindObjectOfType(typeof(PrivateGameManager));
				if (obj != null)
				{
					instance = obj;
				}
				else
				{
					Util.LogWarning("PrivateGameManager is not attached to a gameobject");
				}
			}
			return instance;
		}
	}

	private GameData nextGame;
	/// <summary>
	/// The getter serialises the stored data and parses it again, so each read returns a fresh
	/// JsonData; changing that copy does not change the stored game.
	/// </summary>
	public JsonData NextGame
	{
		get
		{
			return JsonMapper.ToObject(JsonMapper.ToJson(nextGame));
		}
		set
		{
			nextGame = GameData.ToObject(value);
		}
	}
	private bool startGame;

	private void Update()
	{
		// The coroutine clears startGame before its first yield, and StartCoroutine runs it up to
		// that yield at once, so the next frame does not start a second game.
		if (startGame)
		{
			StartCoroutine(startPrivateGame());
		}
		else if (this.shouldShowFBHardgate)
		{
			// The flag is cleared before the dialog checks run, so a dialog blocked by an open
			// popup or a Facebook login is not retried later.
			this.shouldShowFBHardgate = false;
			StartCoroutine(this.ShowFBHardgateDialog());
		}
	}

	public void TriggerFBHardgateDialog(string msg = "")
	{
		this.shouldShowFBHardgate = true;
		this.fbHardgateMsg = msg;
	}

	private IEnumerator ShowFBHardgateDialog()
	{
		// These early exits leave fbHardgateMsg as it is; it is cleared only after a dialog has
		// been created.
		if (GameManager.Instance.isPopupActive())
		{
			yield break;
		}
		
		if (LoginManager.Instance.LoginNetwork == LoginType.FB)
		{
			yield break;
		}
		
		// Popups are placed under "PopupPanel" when it exists and under "UI Root" otherwise. The
		// same lookup is used for the stake and warning dialogs.
		GameObject root = GameObject.Find("PopupPanel");
		if (!root)
		{
			root = GameObject.Find("UI Root");
		}
		GameObject go = NGUITools.AddChild(root, hardgateBehavior.gameObject);
		if (go != null)
		{
			FBHardGateDialogBehavior fbDialog = go.GetComponent<FBHardGateDialogBehavior>();
			if (fbDialog != null)
			{
				fbDialog.SetMessage(this.fbHardgateMsg);
			}
		}
		this.fbHardgateMsg = string.Empty;
		yield return null;
	}
	
	public void ShowStakeDialog(System.Action callback)
	{
		
		// Nothing is shown while another popup is active or when there is no current user.
		if (GameManager.Instance.isPopupActive())
		{
			return;
		}
		User user = GameManager.Instance.GetUser();

		if (user != null)
		{
			CreateStakeDialog(callback);
		}
	}

	public void ShowStakeWarningDialog(System.Action callback, string msg)
	{
		CreateStakeWarningDialog(callback, msg);
	}

	private void CreateStakeWarningDialog(System.Action callback, string msg)
	{
		GameObject root = GameObject.Find("PopupPanel");
		if (!root)
		{
			root = GameObject.Find("UI Root");
		}
		GameObject go = NGUITools.AddChild(root, warningBehavior.gameObject);
		// The warning prefab must carry StakesHighWarningBehaviour, because both assignments read
		// that component without a null check.
		go.GetComponent<StakesHighWarningBehaviour>().ProceedCallback = callback;
		go.GetComponent<StakesHighWarningBehaviour>().WarningMsg = msg;
	}
	private GameObject CreateStakeDialog(System.Action callback)
	{
		GameObject root = GameObject.Find("PopupPanel");
		if (!root)
		{
			root = GameObject.Find("UI Root");
		}

		GameObject go;
		JsonData limitLobbyButtons = RuntimeManager.Instance.GetFlag("limit_lobby_buttons");
		// The runtime flag, when present, is cast to bool and selects the reduced prefab. Either
		// prefab must carry TableEditDialogBehaviour for the callback assignment below.
		if(limitLobbyButtons != null && (bool)limitLobbyButtons)
		   go = NGUITools.AddChild(root, noVariation_stakeSettings.gameObject);
		else
			go = NGUITools.AddChild(root, stakeSettings.gameObject);
		
		go.GetComponent<TableEditDialogBehaviour>().UpdateCallback = callback;
		return go;
	}

	private string fbHardgateMsg = string.Empty;

	private bool shouldShowFBHardgate = false;

	/// <summary>
	/// Updates the game rules.
	/// </summary>
	/// <param name="bootAmount">Boot amount.</param>
	/// <param name="maxChaal">Max chaal.</param>
	/// <param name="potLimit">Pot limit.</param>
	public void UpdatePrivateGameData(double bootAmount, double maxChaal, double potLimit)
	{
		this.BootAmount = bootAmount;
		this.MaxChaal = maxChaal;
		this.PotLimit = potLimit;
	}

	public void StartGame(JsonData data, int level, string gameTypeName)
	{
		// The data is stored now, but the game only starts on the next Update, which sees
		// startGame.
		this.NextGame = data;
		this.gameType = gameTypeName;
		startGame = true;
	}

	private IEnumerator startPrivateGame()
	{
		startGame = false;
		// Waits a quarter second before starting. Exactly "instant" plays the instant mode; any
		// other name, including an empty one, is passed to PlayVariation.
		yield return new WaitForSeconds(0.25f);
		if (gameType == "instant")
		{
			StartCoroutine(GameManager.Instance.PlayInstant());
		}
		else
		{
			StartCoroutine(GameManager.Instance.PlayVariation(this.gameType));
		}
		gameType = string.Empty;
	}
	
	public void GameInfoCompletedCallback()
	{
		// The state changes only when it is in the info-wait state; any other state is left as it
		// is.
		if(PrivateGameManager.Instance.GameChangeState == GameChangeAnimState.GAME_CHANGE_ANIM_INFOWAIT)
		       PrivateGameManager.Instance.GameChangeState = GameChangeAnimState.GAME_CHANGE_ANIM_DEAL_CARDS;
    }
}
