/*
 * Runs the lobby screen's buttons. Awake turns the play-button highlight animations on or off from
 * saved preferences and loads the three variation names from config. Start wires the clicks after
 * a delay, subscribes to starter-pack notifications and picks the three- or four-button layout
 * from runtime flags. It may also start a table at once when a new table is pending. Every click
 * goes through HandleLobbyClick, which dispatches on the clicked GameObject's name and drops all
 * clicks while ignoreClickEvents is set. Update clears that block 45 seconds after the last click
 * and joins pending invites. Starting a table activates the game scene objects and hides the lobby
 * object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;

public class LobbySceneBtnBehavior : MonoBehaviour, IDisposable, IReceiver {
    public SettingsUI mSettingsPanel;
    public UIPanel mMainLobbyUI;
    /// <summary>
    /// Local Y the main lobby panel tweens to when the variation screen opens; closing it tweens
    /// back to 0.
    /// </summary>
    public float mLobbyPanelOffset;

    public GameObject threeBtnContainer;
    public GameObject fourBtnContainer;

    public UIButton threeBtn_playButton;
    public UIButton threeBtn_ptButton;
    public UIButton threeBtn_variation3;

    public UIWidget JumpTPFtueWidget;
    public UIButton JumpTPPlayBtn;

    public UIButton playButton;
    public UIButton votdButton;
    public UIButton ptButton;

    public UIButton variation1;
    public UIButton variation2;
    public UIButton variation3;

    public UIButton variationButton;
    public UIButton chipsButton;
    public UIButton profileButton;
    public UIButton settingsButton;

    public LoadingStatusController statusController;

    public UIButton fbLogInButton;
    public UIButton leaderboardButton;

    public UISprite settingsSprite;
    public UISprite closeSprite;

    public UIButton starterPackButton;

    public UILabel variationScreenMsg;

    public UILabel variation1Name;
    public UILabel variation2Name;
    public UILabel variation3Name;
    public UILabel threeBtn_variation3Name;
    public UILabel moreVariationsLabel;

    public GameObject variationButtonContainer;

    /// <summary>
    /// Set only when the lobby-button limit flag is on and variation 3 is "jump"; CheckIfForcedUI
    /// then renames buttons to reroute their clicks.
    /// </summary>
    bool forceShow4ButtonUI = false;
    bool variationScreen = false;
    /// <summary>
    /// While true, HandleLobbyClick drops every click; it is set whenever a table or invite starts
    /// loading and cleared by Update after the 45-second timeout.
    /// </summary>
    bool ignoreClickEvents = false;
    float timeOfLastClick = 0f;

    /// <summary>
    /// Config keys used both to look up each button's lobby text and as the gameName passed to
    /// LoadVariation, where "jump" and "nolimits" take a different path.
    /// </summary>
    string variation1reference;
    string variation2reference;
    string variation3reference;

    /// <summary>
    /// Static copy of the particle system, set in Awake, so GetLotteryIconParticleSystem can be
    /// reached without an instance; it holds whatever the most recent Awake assigned.
    /// </summary>
    static ParticleSystem _mlotteryIconParticleSystem = null;

    public LotteryIcon lotteryIcon;

    public ParticleSystem mlotteryIconParticleSystem;//this is the new icon added in the lobby for lottery

    public static ParticleSystem GetLotteryIconParticleSystem() {
        return _mlotteryIconParticleSystem;
    }

    /// <summary>
    /// Runs from Awake, before Start, because CheckLobbyButtonsLimit and EnableJumpTPHB compare
    /// variation3reference with "jump".
    /// </summary>
    private void LoadVariationLabels() {
        variation1reference = Globals.VARIATION_1_NAME;
        variation2reference = Globals.VARIATION_2_NAME;
        variation3reference = Globals.VARIATION_3_NAME;

        variation1Name.text = GameManager.Instance.GetVariationConfig(variation1reference).lobbytext;
        variation2Name.text = GameManager.Instance.GetVariationConfig(variation2reference).lobbytext;
        variation3Name.text = GameManager.Instance.GetVariationConfig(variation3reference).lobbytext;
        threeBtn_variation3Name.text = GameManager.Instance.GetVariationConfig(variation3reference).lobbytext;
    }

    private void Awake() {
        EnableInstantGameHB();
        LoadVariationLabels();
        _mlotteryIconParticleSystem = mlotteryIconParticleSystem;
    }

    /// <summary>
    /// With show true, INSTANT_HB_ANIMATION wins over FIRST_TIME_LOGIN, and the last branch leaves
    /// the CycleSprite as it was. With show false, it only deletes FIRST_TIME_LOGIN, so later
    /// lobbies skip that branch; animations already running stay on.
    /// </summary>
    private void EnableInstantGameHB(bool show = true) {
        if (show) {
            if (Util.GetPreferenceAsBool(Globals.INSTANT_HB_ANIMATION, false)) {
                threeBtn_playButton.GetComponent<Animation>().enabled = true;
                playButton.GetComponent<Animation>().enabled = true;
                votdButton.GetComponent<CycleSprite>().enabled = true;
            } else if (Util.GetPreferenceAsBool(Globals.FIRST_TIME_LOGIN, false)) {
                threeBtn_playButton.GetComponent<Animation>().enabled = true;
                playButton.GetComponent<Animation>().enabled = true;
                votdButton.GetComponent<CycleSprite>().enabled = false;
            } else {
                threeBtn_playButton.GetComponent<Animation>().enabled = false;
                playButton.GetComponent<Animation>().enabled = false;
            }
        } else {
            Util.DeletePreference(Globals.FIRST_TIME_LOGIN);
        }
    }

    // Use this for initialization
    void Start () {
        // Clicks are wired only from this coroutine, at least one frame later.
        // CheckLobbyButtonsLimit must run before CheckIfForcedUI and EnableJumpTPHB, because it
        // sets the flag and the active container those two read.
        StartCoroutine(delayInput());
        AddObservers();
        DisplayLeaderboard();
        CheckLobbyButtonsLimit();
        EnableJumpTPHB();
        CheckIfForcedUI();

        // A pending plain table starts at once, with no status text. A pending variation table
        // prefers jump over no-limits; if neither is flagged, nothing starts.
        if (GameManager.Instance.isNewTable && !GameManager.Instance.isVariation) {
            Debug.LogError("NEW TABLE TRUE, STARTING GAME DIRECTLY");
            PlayInstantFunc();
        } else if (GameManager.Instance.isNewTable && GameManager.Instance.isVariation) {
            if (GameManager.Instance.isLoadJump) {
                Debug.LogError("NEW TABLE TRUE, STARTING JUMP DIRECTLY");
                LoadActualJumpTable();
            } else if (GameManager.Instance.isLoadNoLimits) {
                Debug.LogError("NEW TABLE TRUE, STARTING NO LIMIT DIRECTLY");
                LoadActualNoLimit();
            }
        }
    }

    public GameObject GameSceneObj;
    public GameObject LobbySceneObject;
    public GameObject GameScriptsObject;

    /// <summary>
    /// Invoke finds PlayInstantFunc by its string name, so renaming that method stops this call
    /// without a compile error; the 0.1 s delay follows the status text.
    /// </summary>
    public void InstantPlay() {
        Debug.LogError("INSTANT PLAY CLICKED");
        statusController.ShowStatusEvery(new string[] { "Finding buddies...", "Creating Room...", "Setting up table..." }, 1f);
        Invoke("PlayInstantFunc",0.1f);
    }

    /// <summary>
    /// Activates the game objects and resets the table decoration to the plain look, then starts
    /// PlayInstant, logs the tap and hides the lobby.
    /// </summary>
    void PlayInstantFunc() {
        Debug.LogError("PLAYINSTFUNC");
        GameSceneObj.SetActive(true);
        GameScriptsObject.SetActive(true);

        if (GameSceneObj != null) {
            ignoreClickEvents = true;
            EnableInstantGameHB(false);
            normalMat.SetActive(true);
            nolimitsVarName.SetActive(false);
            normalVarName.SetActive(true);
            rtplabel.SetActive(true);
            // A private invitation being joined is used up, but its table stays private:
            // PlayInstant loads the private table's scene, which reads that.
            GameManager.Instance.ResetInviteSettings();
            if (!PrivateGameManager.Instance.PrivateGame)
                GameManager.Instance.ResetGamePrivateSettings();
            StartCoroutine(GameManager.Instance.PlayInstant());
            StatsManager.Instance.StartLogSample("flow", StatsManager.sampleRate,
                                                    GameManager.Instance.GetLoadedLevelName(),
                                                    "cgp","tap",
                                                    string.Empty, string.Empty, 0, 0, 0, 0);
            LobbySceneObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sent as stat fields by LoadTable.
    /// </summary>
    private string kingdom = string.Empty;
    private string phylum = string.Empty;
    private string family = string.Empty;

    public GameObject normalMat;

    public GameObject normalVarName;
    public GameObject nolimitsVarName;
    public GameObject jumpVarName;

    public GameObject rtplabel;

    /// <summary>
    /// Records the loader method name in GameManager and opens the boot-amount dialog with the mode
    /// name; no table is loaded here.
    /// </summary>
    public void PlayNoLimit() {
        Debug.LogError("PLAY NO LIMIT CLICKED");
        if (GameSceneObj != null) {
            GameManager.Instance.LoadTableMethodName = "LoadNoLimit";
            ShowBootAmounts("nolimits");
            Util.Log("NO Limits Mode");
        }
    }

    public void PlayJump() { //this is for loading jump from lobby button
        Debug.LogError("PLAY JUMP CLICKED");
        if (GameSceneObj != null) {
            GameManager.Instance.LoadTableMethodName = "LoadJumpTable";
            ShowBootAmounts("jump");
            Util.Log("Jump Table Mode");
        }
    }

    /// <summary>
    /// Same steps as PlayJump, without its log line.
    /// </summary>
    void PlayJumpFunc() {
        if (GameSceneObj != null) {
            GameManager.Instance.LoadTableMethodName = "LoadJumpTable";
            ShowBootAmounts("jump");
            Util.Log("Jump Table Mode");
        }
    }

    /// <summary>
    /// When the flag is absent or false, both containers stay as the scene set them. When true, a
    /// jump variation 3 keeps the four-button layout and raises forceShow4ButtonUI; otherwise the
    /// three-button container replaces it.
    /// </summary>
    void CheckLobbyButtonsLimit() {
        JsonData limit_lobby_buttons = RuntimeManager.Instance.GetFlag("limit_lobby_buttons");
        if (limit_lobby_buttons != null && (bool)limit_lobby_buttons) {
            if (variation3reference == "jump") {
                forceShow4ButtonUI = true;
            } else {
                threeBtnContainer.SetActive(true);
                fourBtnContainer.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Because clicks are dispatched by GameObject name, renaming the buttons reroutes them. The
    /// variation button reaches HandlePrivateTap as "private_table", and the votd button reaches
    /// LoadVariation(variation2reference) as "variation_2".
    /// </summary>
    void CheckIfForcedUI() {
        if (forceShow4ButtonUI) {
            moreVariationsLabel.text = "PRIVATE TABLE";
            variationButton.name = "private_table";
            votdButton.gameObject.name = "variation_2";
            votdButton.GetComponent<CycleSprite>().enabled = false;
            votdButton.gameObject.SetActive(false);
            votdButton.gameObject.SetActive(true);
            gameObject.GetComponent<Lobby>().vowText.gameObject.SetActive(true);
            gameObject.GetComponent<Lobby>().vowText.text = variation2Name.text;
        }
    }

    void DisplayLeaderboard() {
        leaderboardButton.gameObject.SetActive(LeaderboardManager.Instance.IsLeaderboardActive()); 
    }

    /// <summary>
    /// The wait is 1 s when returning to the lobby or when a persistent socket is used, and one
    /// frame otherwise; IsBackToLobby is cleared only after the longer wait. Handlers are added
    /// with +=, so running this twice would make each click fire twice.
    /// </summary>
    IEnumerator delayInput() {
        if (GameManager.Instance.IsBackToLobby || RuntimeManager.Instance.ShouldCreatePersistentSocket()) {
            yield return new WaitForSeconds(1f);
            GameManager.Instance.IsBackToLobby = false;
        }
        else {
            yield return null;
        }

        Util.Log("Input enabled");
        UIEventListener.Get(playButton.gameObject).onClick += HandleLobbyClick;
        UIEventListener.Get(votdButton.gameObject).onClick += HandleLobbyClick;
        UIEventListener.Get(variationButton.gameObject).onClick += HandleLobbyClick;
        UIEventListener.Get(chipsButton.gameObject).onClick += HandleLobbyClick;
        UIEventListener.Get(profileButton.gameObject).onClick += HandleLobbyClick;
        UIEventListener.Get(settingsButton.gameObject).onClick += HandleLobbyClick;
        UIEventListener.Get(ptButton.gameObject).onClick += HandleLobbyClick;
        UIEventListener.Get(fbLogInButton.gameObject).onClick += HandleLobbyClick;
        UIEventListener.Get(leaderboardButton.gameObject).onClick += HandleLobbyClick;
        UIEventListener.Get(variation1.gameObject).onClick += HandleLobbyClick;
        UIEventListener.Get(variation2.gameObject).onClick += HandleLobbyClick;
        UIEventListener.Get(variation3.gameObject).onClick += HandleLobbyClick;
        UIEventListener.Get(starterPackButton.gameObject).onClick += HandleLobbyClick;

        UIEventListener.Get(threeBtn_playButton.gameObject).onClick += HandleLobbyClick;
        UIEventListener.Get(threeBtn_ptButton.gameObject).onClick += HandleLobbyClick;
        UIEventListener.Get(threeBtn_variation3.gameObject).onClick += HandleLobbyClick;

        UIEventListener.Get(JumpTPPlayBtn.gameObject).onClick += HandleLobbyClick;

        Util.Log("Input Complete");
    }

    void Update () {
        // INVITE_NOW joins at once. INVITE_LATER waits until the game scene object is inactive.
        // Both reopen a connected persistent socket before joining and then reset the state to
        // INVITE_NONE, so each invite is joined once.
        switch (GameManager.Instance.HasPendingInvite) {
        case InviteState.INVITE_NOW:
            ignoreClickEvents = true;
            timeOfLastClick = Time.realtimeSinceStartup;
            if (RuntimeManager.Instance.ShouldCreatePersistentSocket() && GameSocketManager.Instance != null && GameSocketManager.Instance.isSocketConnected) {
                GameSocketManager.Instance.CloseConnection(true);
                GameManager.Instance.CreatePersistentSocket(true);
            }
            GameManager.Instance.JoinGame();
            statusController.ShowStatusEvery(new string[] { "Finding buddies...", "Creating Room...", "Setting up table..." }, 1f);
            GameManager.Instance.HasPendingInvite = InviteState.INVITE_NONE;
            break;
        case InviteState.INVITE_LATER:
            if (!GameSceneObj.activeSelf) {
                ignoreClickEvents = true;
                timeOfLastClick = Time.realtimeSinceStartup;
                if (RuntimeManager.Instance.ShouldCreatePersistentSocket() && GameSocketManager.Instance != null && GameSocketManager.Instance.isSocketConnected) {
                    GameSocketManager.Instance.CloseConnection(true);
                    GameManager.Instance.CreatePersistentSocket(true);
                }
                GameManager.Instance.JoinGame();
                statusController.ShowStatusEvery(new string[] { "Finding buddies...", "Creating Room...", "Setting up table..." }, 1f);
                GameManager.Instance.HasPendingInvite = InviteState.INVITE_NONE;
            }
            break;
        }
        // Example: a click accepted at t = 100 s keeps clicks blocked until realtimeSinceStartup
        // passes 145 s.
        if (ignoreClickEvents && (Time.realtimeSinceStartup > (timeOfLastClick + 45.0f))) {
            ignoreClickEvents = false;
        }
    }

    /// <summary>
    /// A coroutine that callers must start. Overlapping calls share one label, so the first to
    /// finish hides whatever message is showing then.
    /// </summary>
    public IEnumerator ShowVariationScreenMsg(string msg, float duration = 8) {
        variationScreenMsg.gameObject.SetActive(true);
        variationScreenMsg.text = msg;
        yield return new WaitForSeconds(duration);
        variationScreenMsg.gameObject.SetActive(false);
    }

    void HandlePrivateTap() {
        // Without private-table access, only a five-second message shows. Otherwise clicks are
        // blocked, and this player is marked as the creator of a private game before PlayPrivate
        // starts.
        if (!GameManager.Instance.HasPrivateTableAccessForUser()) {
            StartCoroutine(ShowVariationScreenMsg("You Need To Login To Facebook To Play On A Private Table", 5));
        } else {//start game
            ignoreClickEvents = true;
            EnableInstantGameHB(false);
            Util.SetPreferenceAsBool(Globals.SHOW_PRIVATE_STAKE_SETTINGS, true);
            GameManager.Instance.ResetInviteAndPrivateSettings();
            PrivateGameManager.Instance.PrivateGame = true;
            PrivateGameManager.Instance.Creator = true;
            StartCoroutine(GameManager.Instance.PlayPrivate());
            statusController.ShowStatusEvery(new string[] { "Finding buddies...", "Creating Room...", "Setting up table..." }, 1f);
            StatsManager.Instance.StartLogSample("flow", StatsManager.sampleRate,
                                                    "select_variation",
                                                    "private_table", "tap",
                                                    string.Empty, string.Empty, 0, 0, 0, 0);
        }
    }

    /// <summary>
    /// The tween takes 0.2 s. Swapping the settings and close sprites makes the
    /// "Settings/Close_Button" click close this screen while it is open.
    /// </summary>
    void HandleVariationScreenToggle() {
        if (!variationScreen) {
            mMainLobbyUI.transform.DOLocalMoveY(mLobbyPanelOffset, 0.2f).SetEase(Ease.Linear);
            settingsSprite.gameObject.SetActive(false);
            closeSprite.gameObject.SetActive(true);
            StatsManager.Instance.StartLogSample("flow", StatsManager.sampleRate,
                                                    GameManager.Instance.GetLoadedLevelName(),
                                                    "variations", "tap",
                                                    string.Empty, string.Empty, 0, 0, 0, 0);
            
        } else {
            mMainLobbyUI.transform.DOLocalMoveY(0f, 0.2f).SetEase(Ease.Linear);          
            settingsSprite.gameObject.SetActive(true);
            closeSprite.gameObject.SetActive(false);
            variationButtonContainer.tag = "Untagged";
        }
        variationScreen = !variationScreen;
    }

    /// <summary>
    /// "nolimits" and "jump" only open the boot-amount dialog; any other name loads its table at
    /// once through LoadTable.
    /// </summary>
    private void LoadVariation(string gameName = "") { //load variation when tapped on button from game panel
        if (gameName == "nolimits") { //for no limits table
            GameManager.Instance.LoadTableMethodName = "LoadNoLimit";
            ShowBootAmounts(gameName);
            Util.Log("NO Limits Mode");
        } else if (gameName == "jump") { //for jump table
            GameManager.Instance.LoadTableMethodName = "LoadJumpTable";
            ShowBootAmounts(gameName);
            Util.Log("Jump Table Mode");
        } else { //for other variations
            LoadTable(gameName);
            Util.Log("other variations");
        }
    }

    /**
     * 
     * This is called when joining a variation from variation panel or the new panels
     * 
     **/

    void LoadTable(string gameName = "") {
        Debug.LogError("GAMENAME :: " + gameName);
        // Blocks clicks and drops the first-login highlight before loading.
        ignoreClickEvents = true;
        EnableInstantGameHB(false);
        Debug.LogError("LOAD TABLE :: " + gameName);

        // Recolours the table mat and label and shows that mode's name sprite; only jump resets
        // the mat scale, and other names leave all of these as they are.
        if (gameName == "nolimits") {
            rtplabel.SetActive(true);
            rtplabel.transform.localPosition = new Vector3(0, -0.27f, 0);
            rtplabel.GetComponent<SpriteRenderer>().color =
                new Color32(213, 68, 216, 255);
            normalMat.GetComponent<SpriteRenderer>().color =
                new Color32(176, 42, 214, 255);
            normalVarName.SetActive(false);
            nolimitsVarName.SetActive(true);
            jumpVarName.SetActive(false);
        } else if (gameName == "jump") {
            rtplabel.SetActive(true);
            rtplabel.transform.localPosition = new Vector3(0, -0.27f, 0);
            rtplabel.GetComponent<SpriteRenderer>().color =
                new Color32(227, 248, 38, 255);
            normalMat.GetComponent<SpriteRenderer>().color =
                new Color32(176, 195, 0, 255);
            normalMat.transform.localScale = new Vector3(1,1,1);
            normalVarName.SetActive(false);
            nolimitsVarName.SetActive(false);
            jumpVarName.SetActive(true);
        }
        // PlayVariation starts for every name, including the two that stay in this scene.
        StartCoroutine(GameManager.Instance.PlayVariation(gameName));
        // The lobby's own table is the base one: another type's table is its own scene.
        if (gameName != "nolimits" && gameName != "jump") {
            Application.LoadLevelAsync("game_" + GameManager.Instance.GType);
        }
        StatsManager.Instance.StartLogSample("flow", StatsManager.sampleRate,
                                                kingdom,
                                                phylum, "tap",
                                                family,
                                                string.Empty, 0, 0, 0, 0);
    }

    /// <summary>
    /// Public entry that shows the status text first; Start calls LoadActualNoLimit directly and
    /// skips it.
    /// </summary>
    public void LoadNoLimit() {
        statusController.ShowStatusEvery(new string[] { "Finding buddies...", "Creating Room...", "Setting up table..." }, 1f);
        Invoke("LoadActualNoLimit", 0.1f);
    }

    /// <summary>
    /// Loads the table, swaps the lobby for the game objects and then resets invite and private
    /// settings.
    /// </summary>
    void LoadActualNoLimit() {
        LoadTable("nolimits");
        GameSceneObj.SetActive(true);
        GameScriptsObject.SetActive(true);
        LobbySceneObject.SetActive(false);
        GameManager.Instance.ResetInviteAndPrivateSettings();
    }

    /// <summary>
    /// Same pattern as LoadNoLimit, for the jump table.
    /// </summary>
    public void LoadJumpTable() {
        statusController.ShowStatusEvery(new string[] { "Finding buddies...", "Creating Room...", "Setting up table..." }, 1f);
        Invoke("LoadActualJumpTable", 0.1f);
    }

    void LoadActualJumpTable() {
        LoadTable("jump");
        GameSceneObj.SetActive(true);
        GameScriptsObject.SetActive(true);
        LobbySceneObject.SetActive(false);
        GameManager.Instance.ResetInviteAndPrivateSettings();
    }

    /// <summary>
    /// No-limits and jump share one dialog; gameName tells it which mode it serves.
    /// </summary>
    void ShowBootAmounts(string gameName) {
        Debug.LogError("SHOW BOOT AMOUNTS CALLED");
        GameManager.Instance.ShowDialog(GameManager.Instance.noLimitBootDialog.gameObject, gameName);
    }

    /// <summary>
    /// Clicks are dropped while blocked or while a twice-is-nice payment callback is pending. Only
    /// accepted clicks update timeOfLastClick. Names with no case, and "instant_play",
    /// "game_of_the_day" and "variation_button", do nothing here.
    /// </summary>
    void HandleLobbyClick(GameObject go) {
        Debug.Log("in lobby on tap");
        if (ignoreClickEvents) {
            Debug.Log("ignoreClickEvents : " + ignoreClickEvents);
            return;
        }
        if (GameManager.Instance.PaymentsMgr.twiceIsNiceCallBack != null) {
            return;
        }
        timeOfLastClick = Time.realtimeSinceStartup;
        
        switch(go.name) {
        case "instant_play":
            break;
        case "private_table":
            HandlePrivateTap();
            break;
        case "game_of_the_day":
            break;
        case "variation_button":
            break;
        case "variation_1":
            LoadVariation(variation1reference);
            break;
        case "variation_2":
            LoadVariation(variation2reference);
            break;
        case "variation_3":
            LoadVariation(variation3reference);
            break;
        case "starter_pack_button":
            mlotteryIconParticleSystem.Stop();
            StatsManager.Instance.LogCountStats("flow",
                                                "starterpack",
                                                GameManager.Instance.GetLoadedLevelName(),
                                                "icon", "click",
                                                string.Empty, 0, 0, 0, 0);
            StarterPackManager.Instance.ShowStarterPackDialog(true);
            break;
        case "chips":
            GetLotteryIconParticleSystem().Stop();
            GameManager.Instance.ShowMarketDialog(string.Empty, false, MarketTab.BUYCHIPSTAB);
            // The free-chips animation stops only in LCB mode.
            if (Globals.Flags[GameFlags.GAME_FLAG_IN_LCB_MODE]) {
                chipsButton.GetComponent<ChipsButtonBehavior>().StopFreeChipsAnim();
            }
            break;
        case "profile":
            GetLotteryIconParticleSystem().Stop();
            GameManager.Instance.ShowProfileDialog(string.Empty);
            break;
        // The GameObject must carry exactly this name, slash included. The button opens settings
        // normally and closes the variation screen while it is open.
        case "Settings/Close_Button":
            if (!variationScreen) {
                GetLotteryIconParticleSystem().Stop();
                mSettingsPanel.ActivatePanel();
            } else {
                HandleVariationScreenToggle();
                StatsManager.Instance.StartLogSample("flow", StatsManager.sampleRate,
                                                        "select_variation", "close",
                                                        string.Empty, string.Empty, string.Empty, 0, 0, 0, 0);
            }
            break;
        // Shows the Facebook login status, runs the migration check with 2 and flushes the cached
        // lottery data.
        case "FaceBook_LoginButton":
            StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(),
                                                "fb", "attempt",
                                                string.Empty, string.Empty, 0, 0, 0, 0);
            statusController.showFBlogin();
            MigrationManager.Instance.checkMigrate(2);
            GenericSingleton<LotteryManager>.Instance.FlushData();
            break;
        case "leaderboard":
            LeaderboardManager.Instance.GetLeaderboardData();
            break;
        // Opens the jump boot dialog and fades the tutorial widget out.
        case "PlayJumpTP":
            LoadVariation("jump");
            Util.UIRectFade(JumpTPFtueWidget, 0.1f, 0f);
            break;
        }
    }

    /// <summary>
    /// Clears the reload-for-reconnect flag and removes the notification observer through Dispose.
    /// </summary>
    void OnDestroy() {
        Util.LogError("lobby scene on destroy");
        GameManager.Instance.isGameReloadForReconnect = false;
        Dispose();
    }

    public void DeactivateStatusController() {
        statusController.DeactivateStatusController();
    }

    /// <summary>
    /// Paired with Dispose; Start registers and OnDestroy unregisters.
    /// </summary>
    public void AddObservers() {
        NotificationManager.Instance.AddObserver(GameEvent.DISPLAY_STARTERPACK, this);
    }

    /// <summary>
    /// Only DISPLAY_STARTERPACK is handled; its data, read as a bool, decides whether the
    /// starter-pack icon shows.
    /// </summary>
    public void OnNotify(GameEvent evnt, JsonData data) {
        Util.Log("Got Event on StarterPack manager : " + evnt.ToString() + " event Data : " + data);
        switch (evnt) {
            case GameEvent.DISPLAY_STARTERPACK:
                bool isAvailable = Util.GetBoolFromJsonData(data);
                StarterPackManager.Instance.ShowStarterPackIcon(starterPackButton.gameObject, isAvailable);
                break;
        }
    }

    public void Dispose() {
        NotificationManager.Instance.RemoveObserver(GameEvent.DISPLAY_STARTERPACK, this);
    }


    public bool IsJumpTPFtueGame() { //if player's games played is 0 then play tutorial
        // True only when jtps is exactly 0.
        if (GameManager.Instance.GetUser().jtps == 0) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Runs only when variation 3 is jump and jump_hb is a JSON boolean true. It pulses whichever
    /// variation-3 button is active, which depends on the container CheckLobbyButtonsLimit chose
    /// earlier.
    /// </summary>
    public void EnableJumpTPHB() {

        if (variation3reference != "jump") {
            return;
        }

        JsonData limit_lobby_buttons = RuntimeManager.Instance.GetFlag("jump_hb");
        if (limit_lobby_buttons != null && limit_lobby_buttons.IsBoolean && (bool)limit_lobby_buttons) {
            if (variation3.isActiveAndEnabled) {
                variation3.GetComponent<TweenScale>().enabled = true;
            } else {
                threeBtn_variation3.GetComponent<TweenScale>().enabled = true;
            }
        }
    }
}
