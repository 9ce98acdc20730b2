// What each scene and prefab holds, standing in for the scene and prefab files, which are not written. Fields that
// are not set here are filled by the engine stand-in's scene wiring (a child named after the field).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	/// <summary>What a prefab holds beyond its main component, by prefab name (filled by the area files Scenes.*.cs).</summary>
	static readonly Dictionary<string, Action<GameObject>> Fills = new Dictionary<string, Action<GameObject>>();

	/// <summary>The persistent managers, as the "Scripts" prefab carries them.</summary>
	static readonly Type[] Managers = {
		typeof(GameManager), typeof(StatsManager), typeof(RuntimeManager), typeof(LoginManager), typeof(PrivateGameManager),
		typeof(GiftManager), typeof(ScriptManager), typeof(CommonBehavior), typeof(SoundManager),
		typeof(FriendsManager), typeof(GoogleAnalytics), typeof(GoogleAnalyticsV3), typeof(MFSManager), typeof(LotteryManager),
		typeof(InviteFriendsManager), typeof(MigrationManager), typeof(FBWrapper), typeof(LeaderboardManager),
		typeof(StarterPackManager), typeof(InsuranceManager), typeof(NotificationManager), typeof(LocalStorageManager),
		typeof(NetworkManager), typeof(HandleNativeKeys), typeof(FacebookEventsManager), typeof(UnityIAPManager),
		typeof(AndroidPaymentsManager)
	};

	/// <summary>Manager fields that hold objects made at run time, not prefabs.</summary>
	static readonly HashSet<string> RuntimeReferences = new HashSet<string> { "inviteFriendDialog" };

	/// <summary>Prefab names the scripts look their copies up by ("name(Clone)").</summary>
	static readonly Dictionary<string, string> PrefabNames = new Dictionary<string, string> {
		{ "playerProfile", "player_stats_ui" }, { "playerProfilenodb", "player_stats_ui_nodb" },
		{ "playerProfilenodetails", "player_stats_ui_nodetails" }, { "infoBox", "info_box_ui" },
		{ "connectOverlay", "connect_overlay" }, { "gameStartDialog", "game_info_dialog" },
		{ "inviteDialog", "invite_dialog_ui" }, { "inviteFriendsDialog", "invite_friend_ui" },
		{ "marketDialog", "market_place_ui" }, { "newTableMessage", "loading_new_table_ui" }
	};

	public static void Register()
	{
		EngineHost.MapAbstract(typeof(Player), typeof(PlayerOther));
		EngineHost.MapAbstract(typeof(Cards), typeof(CardsOther));
		EngineHost.MapAbstract(typeof(UIRect), typeof(UIPanel));
		EngineHost.RegisterPrefab("host/Scripts", MakeScripts);
		EngineHost.RegisterScene("loading", delegate {
			Common();
			GameObject loading = new GameObject("Loading");
			loading.AddComponent<Loading>().statusController = Status(loading.transform);
		});
		RegisterLogin();
		RegisterLeaderboard();
		RegisterTable();
		RegisterVariations();
		RegisterStore();
		RegisterLobby();
		RegisterBackground();
		RegisterFacebook();
		RegisterGifts();
		RegisterPrivate();
		EngineHost.RegisterScene("lobby", delegate {
			Common();
			new GameObject("NativeKeys").AddComponent<HandleBGToFGKeysLobby>();
			LobbySceneBtnBehavior lobby = LobbyUI();
			LobbyLeaderboard(lobby);
			TableInLobby(lobby);
			LobbyStore(lobby);
			LobbyMain(lobby);
			LobbyBackground(lobby);
		});
	}

	/// <summary>The lobby's controls, named as LobbySceneBtnBehavior.HandleLobbyClick tells them apart.</summary>
	static LobbySceneBtnBehavior LobbyUI()
	{
		GameObject ui = new GameObject("Lobby");
		ui.AddComponent<Lobby>();
		LobbySceneBtnBehavior lobby = ui.AddComponent<LobbySceneBtnBehavior>();
		lobby.statusController = Status(ui.transform);
		lobby.statusController.gameObject.SetActive(false);
		lobby.threeBtnContainer = Child(ui.transform, "threeBtnContainer");
		lobby.fourBtnContainer = Child(ui.transform, "fourBtnContainer");
		Transform three = lobby.threeBtnContainer.transform, four = lobby.fourBtnContainer.transform;
		lobby.threeBtn_playButton = Button(three, "instant_play", typeof(Animation));
		lobby.threeBtn_ptButton = Button(three, "private_table");
		lobby.threeBtn_variation3 = Button(three, "variation_3", typeof(TweenScale));
		lobby.playButton = Button(four, "instant_play", typeof(Animation));
		lobby.ptButton = Button(four, "private_table");
		lobby.votdButton = Button(four, "game_of_the_day", typeof(CycleSprite));
		lobby.variation1 = Button(four, "variation_1");
		lobby.variation2 = Button(four, "variation_2");
		lobby.variation3 = Button(four, "variation_3", typeof(TweenScale));
		lobby.variationButton = Button(four, "variation_button");
		lobby.chipsButton = Button(ui.transform, "chips");
		lobby.profileButton = Button(ui.transform, "profile");
		lobby.settingsButton = Button(ui.transform, "Settings/Close_Button");
		lobby.fbLogInButton = Button(ui.transform, "FaceBook_LoginButton");
		lobby.leaderboardButton = Button(ui.transform, "leaderboard");
		lobby.starterPackButton = Button(ui.transform, "starter_pack_button");
		lobby.JumpTPPlayBtn = Button(ui.transform, "PlayJumpTP");
		// The scene file binds the play buttons to InstantPlay (their HandleLobbyClick case is empty).
		lobby.threeBtn_playButton.onClick.Add(new EventDelegate(lobby, "InstantPlay"));
		lobby.playButton.onClick.Add(new EventDelegate(lobby, "InstantPlay"));
		return lobby;
	}

	static UIButton Button(Transform parent, string name, params Type[] extra)
	{
		GameObject go = Child(parent, name);
		foreach (Type t in extra) {
			go.AddComponent(t);
		}
		go.AddComponent<BoxCollider>();
		return go.AddComponent<UIButton>();
	}

	/// <summary>Loads the first scene, as the player starts the app.</summary>
	public static void Start()
	{
		SceneManager.LoadScene("loading");
		EngineHost.Frame();
	}

	/// <summary>What every scene holds: the initializer that brings the managers in, and the NGUI root with its popup panel.</summary>
	static void Common()
	{
		new GameObject("LoadInitializer").AddComponent<LoadInitializer>().scripts = (GameObject)Resources.Load("host/Scripts");
		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();
		root.AddComponent<UIPanel>();
		GameObject cam = Child(root.transform, "Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		Child(root.transform, "PopupPanel").AddComponent<UIPanel>();
	}

	static GameObject MakeScripts()
	{
		GameObject scripts = new GameObject("Scripts");
		foreach (Type t in Managers) {
			scripts.AddComponent(t);
		}
		scripts.GetComponent<AndroidPaymentsManager>().enabled = false;
		// The managers' prefab fields hold prefabs (assets), not children of the managers.
		foreach (MonoBehaviour c in scripts.GetComponentsInChildren<MonoBehaviour>(true)) {
			EngineHost.ReferencesSet(c);
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), true);
				bool prefabType = f.FieldType == typeof(GameObject) || (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract);
				if (!serialized || !prefabType || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), true) || f.GetValue(c) != null || RuntimeReferences.Contains(f.Name)) {
					continue;
				}
				string name;
				if (!PrefabNames.TryGetValue(f.Name, out name)) {
					name = f.Name;
				}
				GameObject prefab = Prefab(name, f.FieldType == typeof(GameObject) ? null : f.FieldType);
				f.SetValue(c, f.FieldType == typeof(GameObject) ? (object)prefab : prefab.GetComponent(f.FieldType));
			}
		}
		return scripts;
	}

	/// <summary>A prefab (an asset, not live) named name, carrying a component of type t.</summary>
	public static GameObject Prefab(string name, Type t)
	{
		EngineHost.RegisterPrefab("host/" + name, delegate {
			GameObject go = new GameObject(name);
			if (t != null) {
				go.AddComponent(t);
			}
			Action<GameObject> fill;
			if (Fills.TryGetValue(name, out fill)) {
				fill(go);
			}
			return go;
		});
		return (GameObject)Resources.Load("host/" + name);
	}

	static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.parent = parent;
		}
		return go;
	}

	/// <summary>The loading-status widget: its message label and the spinning chip (an Animator it replaces with a tween).</summary>
	static LoadingStatusController Status(Transform parent)
	{
		GameObject go = Child(parent, "LoadingStatus");
		Child(go.transform, "chip").AddComponent<Animator>();
		return go.AddComponent<LoadingStatusController>();
	}
}
