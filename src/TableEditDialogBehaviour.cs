/*
 * Runs a stake-selection dialog for creating or editing a private table. A slider picks a level
 * and toggle buttons pick a game type. LoadInfo turns the level into boot amount, max chaal and
 * pot limit values, writes them into a JsonData payload and animates the labels. Start wires the
 * listeners, builds the type-to-button and type-to-label maps, and shows the locked or default
 * container through LoadContainer, which calls Initialize. Slider changes and type clicks restart
 * the LoadTableInfo coroutine, and Update redraws the labels every frame from the stored amounts.
 * The start, update and close buttons pass the payload to PrivateGameManager or the update
 * callback, log stats, then tween the dialog out and destroy it.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

#endregion

public class TableEditDialogBehaviour : MonoBehaviour
{
    #region Public Fields

    public UILabel bootAmt;
    public UILabel maxChaal;
    public UILabel potLimit;

    public UIButton playBtn;
    public UISlider slider;
    public UIButton closeBtn;

    public UIButton cgpBtn;
    public UIButton variation1Btn;
    public UIButton variation2Btn;
    public UIButton variation3Btn;
    public UIButton vodBtn;

    public UIButton plusButton;
    public UIButton minusButton;

    public GameObject cgpTick;
    public GameObject vodTick;
    public GameObject variation1Tick;
    public GameObject variation2Tick;
    public GameObject variation3Tick;

    public UILabel cgpName;
    public UILabel vodName;
    public UILabel variation1Name;
    public UILabel variation2Name;
    public UILabel variation3Name;

    public UIButton updateBtn;

    public UIWidget default_container;

    public UILabel lock_msg;
    public UITexture game_admin_pic;
    public UIWidget lock_container;

    /// <summary>
    /// Level whose values were last shown. 0 means none yet, so the first LoadInfo only records the
    /// level and runs no tween.
    /// </summary>
    private int prevLevelSetting = 0;

    #endregion

    #region Private Fields

    /// <summary>
    /// Selected level, counted from 1. It indexes GetLevelData, is sent as "lvl", and bounds the
    /// plus/minus repeat.
    /// </summary>
    private int currLevelSetting = 1;
    /// <summary>
    /// Highest selectable level. Initialize sets it to 11, capped at the LEVEL_DATA_INFO count.
    /// </summary>
    private int maxUsrLvl = 5;
    /// <summary>
    /// Slider fraction per level, 1/maxUsrLvl. It stays 0 until Initialize runs with the default
    /// container active.
    /// </summary>
    private float sliderStep = 0;
    /// <summary>
    /// Amounts from the last LoadInfo, which Update draws each frame. UpdateStats uses level data
    /// instead while bootamount is still 0.
    /// </summary>
    private double bootamount = 0;
    private double maxchaal = 0;
    private double potlimit = 0;

    private string gameTypeName = string.Empty;

    /// <summary>
    /// One payload instance, reused. Each LoadInfo overwrites its keys before it goes to StartGame
    /// or NextGame.
    /// </summary>
    private JsonData data = new JsonData();

    /// <summary>
    /// 0 for the "instant" type and 1 for any other type; logged as the game_type stat.
    /// </summary>
    private long gt = 0;

    /// <summary>
    /// Invoked by update_btn when the level or type changed, with no null check, so it must be
    /// assigned before that button can change settings.
    /// </summary>
    private Action updateCallback;

    /// <summary>
    /// Keyed by game-type name so the switch methods can highlight the chosen type. Dictionary.Add
    /// throws if two type names coincide, e.g. if the variation type equals a VARIATION name.
    /// </summary>
    private Dictionary<string, GameObject> teenpattiButtonMap =
        new Dictionary<string, GameObject>();

    private Dictionary<string, UILabel> teenpattiLabelMap = new Dictionary<string, UILabel>();
    private static Dictionary<string, int> lr;
    private static Dictionary<string, int> ls;

    #endregion

    #region Public Methods and Operators

    public Action UpdateCallback
    {
        get
        {
            return this.updateCallback;
        }

        set
        {
            this.updateCallback = value;
        }
    }

    /// <summary>
    /// While a plus or minus button is held, moves the slider one sliderStep every 0.5 s. The
    /// slider's onChange then recomputes currLevelSetting through SliderHandler, and that value is
    /// what the bounds checks read.
    /// </summary>
    private IEnumerator UpdateParams(GameObject go)
    {
        while (true)
        {
            switch (go.name)
            {
                case "plus_btn":
                    Util.Log("Original Slider Value when Clicked on Plus Button : " + this.slider.value);
                    if (this.currLevelSetting < this.maxUsrLvl)
                    {
                        this.slider.value += this.sliderStep;
                        Util.Log("Clicked on Plus Button : " + this.slider.value);
                    }
                    break;
                case "minus_btn":
                    Util.Log("Original Slider Value when Clicked on minus Button : " + this.slider.value);
                    if (this.currLevelSetting > 0)
                    {
                        this.slider.value -= this.sliderStep;
                        Util.Log("Clicked on Minus Button : " + this.slider.value);
                    }
                    break;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Started and stopped by string name, because Unity's StopCoroutine(string) stops only
    /// coroutines started with a string.
    /// </summary>
    private void UpdateGameParams(GameObject go, bool isPressed)
    {
        if (isPressed)
        {
            StartCoroutine("UpdateParams", go);
        }
        else
        {
            StopCoroutine("UpdateParams");
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Maps the "instant" type, the variation type and the three VARIATION names to their button
    /// objects.
    /// </summary>
    private void LoadGameTypeButtonMap()
    {
        this.teenpattiButtonMap.Add("instant", this.cgpBtn.gameObject);
        this.teenpattiButtonMap.Add(GameManager.Instance.GetVariationGameType(), this.vodBtn.gameObject);
        this.teenpattiButtonMap.Add(Globals.VARIATION_1_NAME, this.variation1Btn.gameObject);
        this.teenpattiButtonMap.Add(Globals.VARIATION_2_NAME, this.variation2Btn.gameObject);
        this.teenpattiButtonMap.Add(Globals.VARIATION_3_NAME, this.variation3Btn.gameObject);
    }

    private void LoadGameTypeLabelMap()
    {
        this.teenpattiLabelMap.Add("instant", this.cgpName);
        this.teenpattiLabelMap.Add(GameManager.Instance.GetVariationGameType(), this.vodName);
        this.teenpattiLabelMap.Add(Globals.VARIATION_1_NAME, this.variation1Name);
        this.teenpattiLabelMap.Add(Globals.VARIATION_2_NAME, this.variation2Name);
        this.teenpattiLabelMap.Add(Globals.VARIATION_3_NAME, this.variation3Name);
    }

    /// <summary>
    /// The maps are built before LoadContainer because Initialize calls SwitchToggleButtons and
    /// SwitchLabelColors, which iterate them.
    /// </summary>
    private void Start()
    {
        UIEventListener.Get(this.playBtn.gameObject).onClick += this.ActionHandler;
        UIEventListener.Get(this.closeBtn.gameObject).onClick += this.ActionHandler;
        UIEventListener.Get(this.cgpBtn.gameObject).onClick += this.ActionHandler;
        UIEventListener.Get(this.vodBtn.gameObject).onClick += this.ActionHandler;
        UIEventListener.Get(this.variation1Btn.gameObject).onClick += this.ActionHandler;
        UIEventListener.Get(this.variation2Btn.gameObject).onClick += this.ActionHandler;
        UIEventListener.Get(this.variation3Btn.gameObject).onClick += this.ActionHandler;
        UIEventListener.Get(this.updateBtn.gameObject).onClick += this.ActionHandler;
        UIEventListener.Get(this.plusButton.gameObject).onPress += this.UpdateGameParams;
        UIEventListener.Get(this.minusButton.gameObject).onPress += this.UpdateGameParams;

        // Every slider value change, including the ones the plus/minus coroutine makes, goes to
        // SliderHandler.
        EventDelegate.Add(this.slider.gameObject.GetComponent<UISlider>().onChange, this.SliderHandler);

        this.LoadGameTypeButtonMap();
        this.LoadGameTypeLabelMap();
        LoadContainer();
        RemoveJumpTP();

        // Called with defaults, so it logs a "display" stat with no increased/decreased tag.
        this.UpdateStats();
    }

    /// <summary>
    /// Maps the slider value back to a level. It does nothing while the locked container is shown.
    /// </summary>
    private void SliderHandler()
    {
        if (default_container.gameObject.activeSelf)
        {
            int currMode = this.currLevelSetting;
            float previousStep = this.currLevelSetting * this.sliderStep;
            float sliderVal = this.slider.value;
            Util.Log("Current Level : " + currMode + ", Slider Was at : " + previousStep);
            // The ends are mapped exactly, 1.0 to maxUsrLvl and 0 to level 1, so float error can't
            // shift them.
            if (sliderVal == 1.0f)
            {
                currMode = this.maxUsrLvl;
            }
            else if (sliderVal == 0)
            {
                currMode = 1;
            }
            else
            {
                // Counts steps until s is no longer positive. A value in ((n-1)·step, n·step]
                // gives n; e.g. 0.25 with step 0.1 becomes 0.15, 0.05, -0.05, giving level 3.
                float s = sliderVal;
                currMode = 0;
                while (s > 0)
                {
                    s -= this.sliderStep;
                    currMode++;
                }
            }
            Util.Log("New Level : " + currMode + ", Slider is at : " + sliderVal);
            this.currLevelSetting = (int)currMode;

            // Stopping first means a burst of slider changes leaves only one pending load, for the
            // latest level.
            StopCoroutine("LoadTableInfo");
            StartCoroutine("LoadTableInfo");
        }
    }

    /// <summary>
    /// Builds the stat tags. The action is "edit" if a game id exists, else "create". When display
    /// is false the sub-action is "update" or "start". The sign of paramChange gives "increased" or
    /// "decreased".
    /// </summary>
    private void UpdateStats(bool display = true, int paramChange = 0)
    {
        string action = string.Empty;
        string sub_action = "display";
        string subsub_action = string.Empty;

        double boot_amount;
        double max_blind;
        double max_boot;
        double game_type = 0;

        if (GameManager.Instance.GameId != string.Empty)
        {
            action = "edit";
        }
        else
        {
            action = "create";
        }

        if (!display)
        {
            if (action == "edit")
            {
                sub_action = "update";
            }
            else
            {
                sub_action = "start";
            }
        }

        if (paramChange > 0)
        {
            subsub_action = "increased";
        }
        else if (paramChange < 0)
        {
            subsub_action = "decreased";
        }

        // bootamount is 0 until LoadInfo has run, so the level's own data is logged instead.
        if (this.bootamount == 0)
        {
            LevelData ld = GameManager.Instance.GetLevelData((uint)this.currLevelSetting);
            boot_amount = ld.bootAmount;
            max_blind = ld.maxChaal;
            max_boot = ld.potLimit;
        }
        else
        {
            boot_amount = this.bootamount;
            max_blind = this.maxchaal;
            max_boot = this.potlimit;
        }

        game_type = this.gt;

        StatsManager.Instance.LogCountStats("flow", "select_stakes", GameManager.Instance.GetLoadedLevelName(), action, sub_action, subsub_action, boot_amount, max_blind, max_boot, game_type);
    }

    /// <summary>
    /// Colours the label of gType blue and all others white; an unknown gType leaves every label
    /// white.
    /// </summary>
    private void SwitchLabelColors(string gType)
    {
        foreach (KeyValuePair<string, UILabel> kvp in this.teenpattiLabelMap)
        {
            if (kvp.Key == gType)
            {
                kvp.Value.color = Colors.COLOR_BLUE;
            }
            else
            {
                kvp.Value.color = Colors.COLOR_WHITE;
            }
        }
    }

    private void SwitchToggleButtons(string gType)
    {
        foreach (KeyValuePair<string, GameObject> kvp in this.teenpattiButtonMap)
        {
            bool value = false;
            if (kvp.Key == gType)
            {
                value = true;
            }
            else
            {
                value = false;
            }

            // Both startsActive and value are set so the toggle's start state and current state
            // agree on the chosen type.
            kvp.Value.GetComponent<UIToggle>().startsActive = value;
            kvp.Value.GetComponent<UIToggle>().value = value;
        }
    }

    /// <summary>
    /// Runs when LoadContainer switches views. The default branch sets up the slider, buttons and
    /// type; the locked branch shows the admin message and loads the admin picture.
    /// </summary>
    void Initialize()
    {
        if (default_container.gameObject.activeSelf)
        {
            this.vodName.text = Constants.GAME_TYPE_NAMES[GameManager.Instance.GetVariationGameType()];
            this.variation1Name.text = Constants.GAME_TYPE_NAMES[Globals.VARIATION_1_NAME];
            this.variation2Name.text = Constants.GAME_TYPE_NAMES[Globals.VARIATION_2_NAME];
            this.variation3Name.text = Constants.GAME_TYPE_NAMES[Globals.VARIATION_3_NAME];

            this.maxUsrLvl = 11;

            if (this.maxUsrLvl > LevelConfigManager.LEVEL_DATA_INFO.Count)
            {
                this.maxUsrLvl = LevelConfigManager.LEVEL_DATA_INFO.Count;
            }

            // With 11 levels, sliderStep is 1/11 ≈ 0.0909. It must be set before
            // AdjustSliderValue, which adds it up.
            this.slider.numberOfSteps = this.maxUsrLvl;
            this.currLevelSetting = PrivateGameManager.Instance.GameLevel;
            this.sliderStep = 1.0f / this.maxUsrLvl;
            this.slider.value = this.AdjustSliderValue(this.currLevelSetting);

            // An existing game id means an edit, so the update button replaces the play button.
            if (GameManager.Instance.GameId != string.Empty)
            {
                this.updateBtn.gameObject.SetActive(true);
                this.playBtn.gameObject.SetActive(false);
            }
            else
            {
                this.updateBtn.gameObject.SetActive(false);
                this.playBtn.gameObject.SetActive(true);
            }

            this.gameTypeName = GameManager.Instance.GType;
            // An empty GType is treated as "instant", and gt is derived from it below.
            if (this.gameTypeName == string.Empty)
            {
                this.gameTypeName = "instant";
            }

            SwitchToggleButtons(this.gameTypeName);
            SwitchLabelColors(this.gameTypeName);
            if (this.gameTypeName == "instant")
            {
                this.gt = 0;
            }
            else
            {
                this.gt = 1;
            }

            CheckIfLimitedVariations();

            Util.Log("In Start, Game Level : " + PrivateGameManager.Instance.GameLevel + "\nslider Value : " + slider.value);
        }
        else
        {
            this.lock_msg.text = PrivateGameManager.Instance.AdminMsg;
            StartCoroutine(CommonBehavior.Instance.LoadPicToUITexure(PrivateGameManager.Instance.AdminPic, game_admin_pic,
                0,
                null));
        }
    }

    private void CheckIfLimitedVariations()
    {
        JsonData limitLobbyButtonsFlag = RuntimeManager.Instance.GetFlag("limit_lobby_buttons");
        if (limitLobbyButtonsFlag != null && (bool)limitLobbyButtonsFlag == true)
        {

        }
    }

    /// <summary>
    /// Level 1 gives 0 and maxUsrLvl gives 1.0. Any other level gives (level-1)·sliderStep by
    /// repeated addition; e.g. level 4 of 11 gives 3/11 ≈ 0.273.
    /// </summary>
    private float AdjustSliderValue(int level)
    {
        if (level == 1)
            return 0;
        if (maxUsrLvl == level)
            return 1.0f;
        else
        {
            float adjValue = 0.0f;
            while (level > 1)
            {
                level--;
                adjValue += this.sliderStep;
            }
            Util.Log("Adjusted Val = " + adjValue);
            return adjValue;
        }
    }

    /// <summary>
    /// Called from Start and from each Update. It acts only when the wanted container is inactive,
    /// so Initialize runs once per switch, and a lock change while the dialog is open swaps the
    /// view.
    /// </summary>
    void LoadContainer()
    {
        if (PrivateGameManager.Instance.SelectStakesLocked)
        {
            if (!lock_container.gameObject.activeSelf)
            {
                lock_container.gameObject.SetActive(true);
                default_container.gameObject.SetActive(false);
                Initialize();
            }
        }
        else
        {
            if (!default_container.gameObject.activeSelf)
            {
                default_container.gameObject.SetActive(true);
                lock_container.gameObject.SetActive(false);
                Initialize();
            }
        }
    }

    public void Update()
    {
        LoadContainer();

        // The ∞ checks below enlarge the font only when the formatter returns that symbol alone.
        // Appending " Chips" makes the text differ, so this happens only for "nolimits".
        this.bootAmt.text = Util.GetAbbreviatedValueForAmount(this.bootamount, 5, true, true) + " Chips";
        this.maxChaal.text = Util.GetAbbreviatedValueForAmountWithInfinity(this.maxchaal, 5, true);
        this.potLimit.text = Util.GetAbbreviatedValueForAmountWithInfinity(this.potlimit, 5, true);
        if (this.gameTypeName != "nolimits")
        {
            this.maxChaal.text = this.maxChaal.text + " Chips";
            this.potLimit.text = this.potLimit.text + " Chips";
        }

        if (this.maxChaal.text.Equals("∞"))
        {
            this.maxChaal.fontSize = 19;
        }
        else
        {
            this.maxChaal.fontSize = 11;
        }
        if (this.potLimit.text.Equals("∞"))
        {
            this.potLimit.fontSize = 19;
        }
        else
        {
            this.potLimit.fontSize = 11;
        }
    }

    /// <summary>
    /// Dispatches on the clicked GameObject's name.
    /// </summary>
    private void ActionHandler(GameObject go)
    {
        switch (go.name)
        {
            case "close_btn":
                // With no game id, closing still starts an "instant" game at the user's own level,
                // using freshly loaded values.
                if (GameManager.Instance.GameId == string.Empty)
                {
                    this.currLevelSetting = (int)GameManager.Instance.GetUser().level;
                    this.LoadInfo(this.currLevelSetting);
                    PrivateGameManager.Instance.StartGame(this.data, this.currLevelSetting, "instant");
                }
                StatsManager.Instance.LogCountStats("flow", "select_stakes", GameManager.Instance.GetLoadedLevelName(), "update", "cancel", string.Empty, 0, 0, 0, 0);
                this.ClosePopup();
                break;
            case "update_btn":
                // Refreshes the payload and stores it as the next game. The callback and stat run
                // only if the level or type differs; paramChange is new minus old level, e.g. 5 −
                // 3 = 2, logged as "increased".
                this.LoadInfo(this.currLevelSetting);
                PrivateGameManager.Instance.NextGame = this.data;
                if (PrivateGameManager.Instance.GameLevel != this.currLevelSetting || this.gameTypeName != GameManager.Instance.GType)
                {
                    this.updateCallback();
                    this.UpdateStats(false, this.currLevelSetting - PrivateGameManager.Instance.GameLevel);
                }
                this.ClosePopup();
                break;
            case "start_btn":
                // Uses the payload from the most recent LoadInfo, which the slider and type
                // handlers trigger.
                PrivateGameManager.Instance.StartGame(this.data, this.currLevelSetting, this.gameTypeName);
                this.UpdateStats(false, 0);
                this.ClosePopup();
                break;
            case "cgp_btn":
                // Each type button responds only while its tick object is active. It then sets the
                // type, highlight and gt and reloads the table values.
                if (this.cgpTick.activeSelf)
                {
                    this.gameTypeName = "instant";
                    SwitchLabelColors(this.gameTypeName);
                    this.cgpBtn.gameObject.GetComponent<UIToggle>().startsActive = true;
                    this.gt = 0;

                    StartCoroutine("LoadTableInfo");
                }
                break;
            case "vod_btn":
                if (this.vodTick.activeSelf)
                {
                    this.gameTypeName = GameManager.Instance.GetVariationGameType();
                    SwitchLabelColors(this.gameTypeName);
                    this.vodBtn.gameObject.GetComponent<UIToggle>().startsActive = true;
                    this.gt = 1;

                    StartCoroutine("LoadTableInfo");
                }
                break;
            case "variation_1_btn":
                if (this.variation1Tick.activeSelf)
                {
                    this.gameTypeName = Globals.VARIATION_1_NAME;
                    SwitchLabelColors(this.gameTypeName);
                    this.variation1Btn.gameObject.GetComponent<UIToggle>().startsActive = true;
                    this.gt = 1;

                    StartCoroutine("LoadTableInfo");
                }
                break;
            case "variation_2_btn":
                if (this.variation2Tick.activeSelf)
                {
                    this.gameTypeName = Globals.VARIATION_2_NAME;
                    SwitchLabelColors(this.gameTypeName);
                    this.variation2Btn.gameObject.GetComponent<UIToggle>().startsActive = true;
                    this.gt = 1;

                    StartCoroutine("LoadTableInfo");
                }
                break;
            case "variation_3_btn":
                if (this.variation3Tick.activeSelf)
                {
                    this.gameTypeName = Globals.VARIATION_3_NAME;
                    SwitchLabelColors(this.gameTypeName);
                    this.variation3Btn.gameObject.GetComponent<UIToggle>().startsActive = true;
                    this.gt = 1;

                    StartCoroutine("LoadTableInfo");
                }
                break;
        }
    }

    /// <summary>
    /// The "nolimits" type replaces max chaal and pot limit with a fixed large value. The stakes
    /// message compares PrivateGameManager's level with currLevelSetting, not with the level
    /// argument; equal levels produce the "increased" text.
    /// </summary>
    public void LoadInfo(int level)
    {
        LevelData levelData = GameManager.Instance.GetLevelData((uint)level);
        this.bootamount = levelData.bootAmount;
        if (this.gameTypeName != "nolimits")
        {
            this.maxchaal = levelData.maxChaal;
            this.potlimit = levelData.potLimit;
        }
        else
        {
            this.maxchaal = 1.7976931348623158E+307;
            this.potlimit = 1.7976931348623158E+307;
        }

        this.data["ba"] = this.bootamount;
        this.data["mc"] = this.maxchaal;
        if (this.gameTypeName == "nolimits")
        {
            this.data["tp"] = 1.7976931348623158E+307;
        }
        else
        {
            this.data["tp"] = this.potlimit;
        }
        this.data["gid"] = GameManager.Instance.GameId;
        this.data["gt"] = this.gameTypeName;
        this.data["lvl"] = level;

        this.data["ap"] = GameManager.Instance.GetUser().pic;
        this.data["an"] = GameManager.Instance.GetUser().name;
        if (this.gameTypeName != GameManager.Instance.GType)
        {
            this.data["am"] = GameManager.Instance.GetUser().name + " has changed \n" +
                              "[00FE00]Teen Patti Type[-] to " + "[00FE00]" +
                              Constants.GAME_TYPE_NAMES[this.gameTypeName] + "[-]\n next game onwards.";
        }
        else
        {
            this.data["am"] = GameManager.Instance.GetUser().name +
                              (PrivateGameManager.Instance.GameLevel > this.currLevelSetting
                                  ? " has decreased \n the stakes next game onwards."
                                  : " has increased \n the stakes next game onwards.");
        }

        // After the first call, a level change tweens each label from the previous level's amount
        // to the new one. For "nolimits" the max chaal and pot limit labels are set directly.
        if (this.prevLevelSetting == 0)
        {
            this.prevLevelSetting = this.currLevelSetting;
        }
        else
        {
            if (this.prevLevelSetting != this.currLevelSetting)
            {
                LevelData prevLevelData = GameManager.Instance.GetLevelData((uint)this.prevLevelSetting);
                StartCoroutine(CommonBehavior.Instance.DoPlayerStatusAmountTween(this.bootAmt, prevLevelData.bootAmount,
                    this.bootamount, false, true, true, null));
                if (this.gameTypeName == "nolimits")
                {
                    this.maxChaal.text = Util.GetAbbreviatedValueForAmountWithInfinity(this.maxchaal, 5, true);
                    this.potLimit.text = Util.GetAbbreviatedValueForAmountWithInfinity(this.potlimit, 5, true);
                }
                else
                {
                    StartCoroutine(CommonBehavior.Instance.DoPlayerStatusAmountTween(this.maxChaal, prevLevelData.maxChaal,
                        this.maxchaal, false, false, true, null));
                    StartCoroutine(CommonBehavior.Instance.DoPlayerStatusAmountTween(this.potLimit, prevLevelData.potLimit,
                        this.potlimit, false, false, true, null));
                }
                this.prevLevelSetting = this.currLevelSetting;
            }
            else if (GameManager.Instance.GetVariationGameType() == "nolimits")
            {
                this.potLimit.text = Util.GetAbbreviatedValueForAmountWithInfinity(this.potlimit, 5, true);
                if (this.gameTypeName == "instant")
                    this.potLimit.text += " Chips";
            }
        }

        Util.Log("In Load Table, Game Level : " + this.currLevelSetting + "\nslider Value : " + this.slider.value);
    }

    /// <summary>
    /// Captures the level before yielding one frame, so the load uses the level chosen when the
    /// coroutine started.
    /// </summary>
    public IEnumerator LoadTableInfo()
    {
        int level = this.currLevelSetting;
        yield return null;
        this.LoadInfo(level);
    }

    public void ClosePopup()
    {
        // The EventDelegate finds the private Destroy method by name and fires once, when the 0.25
        // s slide to x = -600 finishes.
        EventDelegate tweenfinished = new EventDelegate(this, "Destroy");
        tweenfinished.oneShot = true;
        TweenPosition.Begin(this.gameObject, 0.25f, new Vector3(-600, 0, 0)).onFinished.Add(tweenfinished);
    }

    void Destroy()
    {
        this.gameObject.SetActive(false);
        // Resolves to UnityEngine.Object.Destroy, since this class's Destroy takes no arguments.
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Runs when the override flag contains "jump" or the variation type is "jump". It shifts four
    /// rows down and hides the jump row with alpha 0. If a VARIATION name is "jump", that row is
    /// hidden and the variation row moves into its place; with several matches, the last one wins.
    /// </summary>
    private void RemoveJumpTP()
    {
        string val = (string)RuntimeManager.Instance.GetFlag("more_variations_override");
        if (val.Contains("jump") || GameManager.Instance.GetVariationGameType() == "jump")
        {
            moveObjectDown(this.cgpBtn.transform.parent, 10.0f);
            moveObjectDown(this.variation1Btn.transform.parent, 10.0f);
            moveObjectDown(this.variation2Btn.transform.parent, 15.0f);
            moveObjectDown(this.variation3Btn.transform.parent, 15.0f);

            GameObject container_obj = this.vodBtn.transform.parent.gameObject;

            bool containerSet = false;
            if (Globals.VARIATION_1_NAME == "jump")
            {
                container_obj = this.variation1Btn.transform.parent.gameObject;
                containerSet = true;
            }
            if (Globals.VARIATION_2_NAME == "jump")
            {
                container_obj = this.variation2Btn.transform.parent.gameObject;
                containerSet = true;
            }
            if (Globals.VARIATION_3_NAME == "jump")
            {
                container_obj = this.variation3Btn.transform.parent.gameObject;
                containerSet = true;
            }

            if (containerSet)
            {
                Vector3 pos = container_obj.transform.localPosition;
                this.vodBtn.transform.parent.gameObject.transform.localPosition = pos;
            }

            container_obj.GetComponent<UIWidget>().alpha = 0;
        }
    }

    /// <summary>
    /// Lowers the transform by dist in local y.
    /// </summary>
    private void moveObjectDown(Transform obj, float dist)
    {
        Vector3 pos = obj.localPosition;
        pos.y -= dist;
        obj.localPosition = pos;
    }

    #endregion
}
