/*
 * Represents the local player's own seat at the table. It reacts to server game messages routed
 * through DoAction, keeps its shown chip count in step with the shared user object from
 * GameManager, and drives the card, pack and sideshow animations. Init links meUser to
 * GameManager's user only when the incoming uid matches, and the chip logic then reads
 * meUser.ChipsCur. UpdateStatus records State before applying new data and compares it afterwards
 * to pick a card or pack animation. A temporary flag set by SetTempState makes State report SEEN
 * until ResetTempState, which Reload and Reset call first.
 */
using System.Collections;
using LitJson;
using UnityEngine;
using System.Collections.Generic;

public class PlayerMe : Player
{
	/// <summary>
	/// While this holds PLAYER_TEMPSTATE_1, the State getter reports SEEN whatever the stored state
	/// is.
	/// </summary>
	PlayerTempState tempState;

	public PlayerMe()
	{
	}

	void Start(){
		cards.SetIntegerParamPlayer(gameObject.name);
		// DoStatusAmountAnim dereferences chipTweener, so a chip animation requested before Start
		// runs would find it null.
		chipTweener = new ChipTweener(1);
	}

	/// <summary>
	/// True only for a positive amount the user can cover: with ChipsCur 500, an amount of 500
	/// passes, while 0 or 500.01 fail.
	/// </summary>
	public override bool HasBetAmount(double amount){
		if(amount>0 && meUser.ChipsCur >= amount){
			return true;
		}
		return false;
	}
	public override bool RemoveBetAmount(double amount){
		// meUser performs the deduction. On refusal, betAmt and chipsLost stay as they were. On
		// success, betAmt keeps the last bet, which DoAction adds back to rebuild the pre-bet
		// balance.
		if(!meUser.RemoveBetAmount(amount)){
			return false;
		}
		betAmt = amount;
		chipsLost += amount;
		return true;
	}

	//Should be called  before updating user data for changes to work properly
	public override void DoWinAction(JsonData data)
	{
		// Only the seat whose uid equals the winner uid in XtraData reacts. The user data in
		// data["Data"] is applied inside TweenChipsAsync after its 1.2-second wait.
		if(uid == (string)data["XtraData"]["uid"]){
			Util.Log("Iam the winner "+meUser.ChipsCur);
			DoWinAnimation();
			StartCoroutine(TweenChipsAsync(true, data["Data"]));
			Util.Log("updated user data "+meUser.ChipsCur);
		}
	}

	public override void DoAction(Message msg, object input)
	{
		double prevChipsAmount;

		switch (msg)
		{
			case Message.MESSAGE_GAMEACTION_BLIND:
			{
				Dictionary<string, object> Data = (Dictionary<string, object>)input;
				DoBetAnimation((bool)Data["same"]);

				// The bet was already deducted, so adding betAmt back gives the earlier balance.
				// For example, ChipsCur 900 after a bet of 100 tweens from 1000 down to 900.
				prevChipsAmount = meUser.ChipsCur + betAmt;
				DoStatusAmountAnim(meUser.ChipsCur, prevChipsAmount);
			}
			break;
			case Message.MESSAGE_GAMEACTION_CHAAL:
			{
				Dictionary<string, object> Data = (Dictionary<string, object>)input;
				DoBetAnimation((bool)Data["same"]);

				prevChipsAmount = meUser.ChipsCur + betAmt;
				DoStatusAmountAnim(meUser.ChipsCur, prevChipsAmount);
			}
			break;
			case Message.MESSAGE_GAMEACTION_TIPDEALER:
			{
				DoBetAnimation(true);

				prevChipsAmount = meUser.ChipsCur + betAmt;
				DoStatusAmountAnim(meUser.ChipsCur, prevChipsAmount);
			}
			break;
			case Message.MESSAGE_GAMEACTION_SIDESHOW:
			{
				SoundManager.Instance.PlaySound("sfx/SideShowRequest");
				ShowSideShowDialog(((Player)input));
				StartSideShowPendingAnimation();
			}
			break;
			case Message.MESSAGE_GAMEACTION_SIDESHOW_ACCEPTED:
			{
				SoundManager.Instance.PlaySound("sfx/SideShowResponse");
				DoSideShowDecisionAnimation(glowRingGreen);
			}
			break;
			case Message.MESSAGE_GAMEACTION_SIDESHOW_REJECTED:
			{
				SoundManager.Instance.PlaySound("sfx/SideShowResponse");
				DoSideShowDecisionAnimation(glowRingRed);
				StartCoroutine(DisableSideShowAnimation());
			}
			break;
			case Message.MESSAGE_GAME_WINNER:
			{
				JsonData Data = (JsonData)input;
				DoWinAction(Data);
				//Pack everyone's cards
				if(State != PlayerState.PLAYER_STATE_BLIND){
					cards.SideShowToPack(3);
				} else {
					cards.BlindToPack(3);
				}
			}
			break;
			case Message.MESSAGE_GAMEACTION_SHOW:
			{
				StopTurn(false);
			}
			break;
			case Message.MESSAGE_GAMEACTION_CHAT:
			{
				ShowText((string)input, 2.0f);
			}
			break;
			case Message.MESSAGE_GAMEACTION_GIFT:
			{
				JsonData Data = (JsonData)input;
				// Captured before SetUserData so the tween starts from the pre-gift balance and
				// ends at the updated one.
				prevChipsAmount = meUser.ChipsCur;
				SetUserData(Data);

				// The first gift received only sets isFreeGiftDone. Either way, the label then
				// tweens from the old balance to the new one.
				if(GameManager.Instance.isFreeGiftDone){
					JsonData activeCon = RuntimeManager.Instance.GetFlag("dance_fctr");
					LevelData levelData = GameManager.Instance.GetLevelData(GameManager.Instance.GetUser().level);
					double maxDaily = ((int)activeCon) * levelData.maxDailyBonus;
				} else {
					GameManager.Instance.isFreeGiftDone = true;
				}
			
				DoStatusAmountAnim(meUser.ChipsCur, prevChipsAmount);
			}
			break;
			case Message.MESSAGE_GAMEACTION_SIDESHOW_CANCEL:
			{
				StartCoroutine(DisableSideShowAnimation());
				HideSideShowDialog();
			}
			break;
			case Message.MESSAGE_GAMEACTION_CHANGE_CARDS:
			{
				JsonData Data = (JsonData)input;
				DoBetAnimation(false);
				// The cards return to the seen layout before UpdateCards lays out the replacements
				// from Data.
				cards.DealToSeen();
				UpdateCards(Data , true);
			}
			break;
				
		}
	}

	public override void UpdateData(JsonData player)
	{
		Init(player);
	}
	
	//Used when the table is reloading
	public override void Reload()
	{
		// Clearing the temp flag first means the switch below sees the stored state instead of a
		// forced SEEN.
		ResetTempState();
		// An unseated player (seatPos -1) gets none of the rebuilding below.
		if (seatPos != -1)
		{
			switch (State)
			{
				case PlayerState.PLAYER_STATE_SEEN:
				case PlayerState.PLAYER_STATE_BLIND:
				{
					packPanel.SetActive(false);
					// Setting normalizedTime to 1 jumps the queued clip to its last frame, so the
					// panel lands in its active pose without visibly animating.
					if(!GetComponent<Animation>().isPlaying){
						//If the blind or seen animation is not playing, then play blind animation
						GetComponent<Animation>().PlayQueued("player_pack_to_active").normalizedTime = 1f;
					}

					ResetCards();
					SetCards();
					
					profilePanel.transform.localScale = new Vector3(1f,1f,1f);
					
					//Set player status text - Chips amount
						playerStatusText = meUser.GetCurChipsToAbreviatedString();
					// The start value sits only one chip below the current balance, so the tweener
					// ends at ChipsCur after a one-chip difference.
					DoStatusAmountAnim(meUser.ChipsCur, meUser.ChipsCur - 1, false);
				}break;
				case PlayerState.PLAYER_STATE_SPECTATOR :
				{
					packPanel.SetActive(false);
					ResetCards();
					SetCards();
					playerStatusText = GetStatus();
				}break;
				case PlayerState.PLAYER_STATE_PACKED :
				{
					packPanel.SetActive(true);
					GetComponent<Animation>().PlayQueued("player_pack").normalizedTime = 1f;
					ResetCards();
					playerStatusText = GetStatus();
				}break;
			}
			StartCoroutine(CommonBehavior.Instance.LoadPicToUITexure(meUser.pic, playerPic));
			StopTurn(true);
			StopAllAnimations();
			RemoveBanner();
		}
	}

	public override void SetCards()
	{
		Util.Log("In set cards..." + state);
		switch (State)
		{
			
			case PlayerState.PLAYER_STATE_BLIND:
				// The stud level uses its own clip name for dealing blind cards.
				if (GameManager.Instance.GetLoadedLevelName() == "game_stud") {
					cards.SetCards("cards_deal_to_blind_pre_see");
				} else {
					cards.SetCards("cards_deal_to_blind");
				}
				break ;
			
			case PlayerState.PLAYER_STATE_SEEN :
				cards.SetCards("cards_blind_to_seen");
				break ;
		}
	}
	
	//Used when status is changed
	public override void UpdateStatus(JsonData player, bool init = false)
	{
		// Read through State, so a player in the temp state records SEEN here.
		PlayerState prevState = State;

		//Update with new data
		UpdateData(player);
		
		//If my state is temporarily changed to seen,
		//make it pack state
		if(IsInTempState()){
			// prevState was read as SEEN while the temp flag is set, so SEEN is written back over
			// the state that just arrived from the server. The comparison further down then finds
			// no change.
			state = prevState;
		}

		if (seatPos != -1) {
			//if not active, activate it. If the player panel is already active no issues will arise
			if(!gameObject.activeSelf){
				gameObject.SetActive(true);
				statusLbl.gameObject.SetActive(true);
				playerPic.gameObject.SetActive(true);
				StartCoroutine(CommonBehavior.Instance.LoadPicToUITexure(GameManager.Instance.GetUser().pic, playerPic));
			}
			
			// The init path resets the panel and returns before any transition animation is
			// considered.
			if (init)
			{
				Reset();
				
				packPanel.SetActive(false);
				
				return ;
			}

			//don't update anything, if cards are not set up
			if (!cards.gameObject.activeSelf && IsInGame())
			{
				UpdateCardAnimation(PlayerState.PLAYER_STATE_UNKNOWN);
				return;
			}
			
			// Animations play only on a real transition; repeating the same state does nothing
			// here.
			if (prevState != State)
			{
				//We have state changes here
				switch (State)
				{
				case PlayerState.PLAYER_STATE_SEEN:
				case PlayerState.PLAYER_STATE_BLIND :
					UpdateCardAnimation(prevState);
					break;
					
				case PlayerState.PLAYER_STATE_PACKED :
					packPanel.SetActive(true);
					StopTurn(false);
					//play the pack animation
					GetComponent<Animation>().PlayQueued("player_pack");
					SoundManager.Instance.PlaySound("sfx/Pack");
					//Play card glowing and sliding animations if transition is to blind or seen
					UpdateCardAnimation(prevState);
					break;
					
					default :
						packPanel.SetActive(false);
						break;
				}
			}
		}
	}

	void Update(){
		//Update chips amount
		if(state == PlayerState.PLAYER_STATE_SEEN || state == PlayerState.PLAYER_STATE_BLIND){
			// Blind and seen players show their balance, and everyone else shows the status text.
			playerStatusText = meUser.GetCurChipsToAbreviatedString() + " Chips";
		} else {
			playerStatusText = GetStatus();
		}

		// While shouldUpdateStatus is set, the label follows the tweener. Once the tweener
		// finishes, the label shows the status text, and ShowLevelUpAnimation is called on every
		// frame from then on. Otherwise the label shows the user's chips minus totalIapAmount.
		if(shouldUpdateStatus){
			if(chipTweener.IsFinished()){
				GameManager.Instance.ShowLevelUpAnimation();
				statusLbl.text = playerStatusText;
			}else{
				statusLbl.text = chipTweener.GetAbrAmount() + " Chips";
			}
		} else {
			statusLbl.text = Util.GetAbbreviatedValueForAmount(GameManager.Instance.GetUser().ChipsCur - GameManager.Instance.totalIapAmount) + " Chips";
		}
	}

	public override bool IsInitialized()
	{
		return meUser != null;
	}

	public override void Init(JsonData player)
	{
		base.Init(player);
		// meUser is linked once, and only for the entry whose uid equals GameManager's current
		// user. Other data leaves it null, which IsInitialized and Name both reflect.
		if(meUser == null && player != null && (string)player["uid"] == GameManager.Instance.GetUser().uid)
		{
			meUser = GameManager.Instance.GetUser();
		}
	}

	public override void Reset()
	{
		ResetTempState();
		Util.Log("Resseting player from state "+state);
		StopTurn(false);

		// An UNKNOWN seat snaps to the end of the join clip, and any other state snaps to the end
		// of the pack-to-active clip, each only if no clip is already playing.
		if (State == PlayerState.PLAYER_STATE_UNKNOWN) {
			if(!GetComponent<Animation>().isPlaying){
				GetComponent<Animation>().PlayQueued("player_join").normalizedTime = 1f;
			}
		} else  {
			if(!GetComponent<Animation>().isPlaying){
				GetComponent<Animation>().PlayQueued("player_pack_to_active").normalizedTime = 1f;
			}
		}

		StopAllAnimations();
		ResetCards();
	}

	public override void SetUserData(JsonData data){
		if(meUser != null){
			meUser.updateUserData(data);
		}
	}

	public override void UpdateUserData(){
		if(meUser != null){
			StartCoroutine(CommonBehavior.Instance.LoadPicToUITexure(GameManager.Instance.GetUser().pic, playerPic));
			name = GameManager.Instance.GetUser().name;
		}
	}

	public override void DoStatusAmountAnim(double currentAmount, double prevChipsAmount, bool shouldWait = true){
		// Hands both ends of the count to chipTweener; Update then reads the running value each
		// frame.
		chipTweener.SetFinalValue(currentAmount, prevChipsAmount);
	}

	private IEnumerator TweenChipsAsync(bool shouldWait, JsonData data){
		if(shouldWait){
			yield return new WaitForSeconds(1.2f);
		}

		SetUserData(data);
		
		// Subtracting the pot from the updated balance makes the label climb by the pot. For
		// example, a balance of 1500 after winning 400 tweens from 1100.
		double prevChipsAmount = meUser.ChipsCur - GameManager.Instance.GetGame().Pot;
		DoStatusAmountAnim(meUser.ChipsCur, prevChipsAmount);
	}

	void ShowSideShowDialog(Player fromPlayer){
		//Close all popups
		GameObject[] popups = GameObject.FindGameObjectsWithTag("Popup");
		if(popups.Length > 0) {
			foreach(GameObject openPopup in popups) {
				openPopup.gameObject.SendMessage("ClosePopup" , null , SendMessageOptions.DontRequireReceiver);
			}
		}

		GameObject parent = GameObject.Find("PopupPanel");
		if(!parent)
		{
			// Falls back to UI Root when no PopupPanel exists.
			parent = GameObject.Find("UI Root");
		}
		
		Vector3 SidePopupPos = Camera.main.WorldToScreenPoint(gameObject.transform.position);
		
		float maxScreenHeight = Screen.height;
		float maxScreenWidth  = Screen.width ;
		SidePopupPos.x -= maxScreenWidth/2;
		SidePopupPos.y -= maxScreenHeight/2;
		
		GameObject popup = NGUITools.AddChild(parent , sideShowDialog.gameObject);
		SideshowController SSController=popup.GetComponent<SideshowController>();
		// The request text and the sender's picture are filled in only when the cloned dialog
		// carries a SideshowController.
		if(SSController)
		{
			SSController.content.text = "Sideshow request from " + fromPlayer.name + "?";
			StartCoroutine(CommonBehavior.Instance.LoadPicToUITexure(fromPlayer.pic , SSController.pic));
		}
	}

	public override void HideSideShowDialog(){
		// Finds the dialog by its instantiated name and destroys the first match only.
		GameObject dialog = GameObject.Find("sideshow_ui(Clone)");
		if(dialog != null){
			GameObject.Destroy(dialog);
		}
	}

	public override string Name
	{
		get
		{
			// Shows "Packed" when no user is linked to this seat.
			return meUser == null ? "Packed" : Util.UppercaseFirst(meUser.name);
		}
		set
		{
			name = value;
		}
	}

	public override void SetTempState() {
		tempState = PlayerTempState.PLAYER_TEMPSTATE_1;
	}

	public override void ResetTempState() {
		tempState = PlayerTempState.PLAYER_TEMPSTATE_0;
	}

	public override bool IsInTempState() {
		return (tempState == PlayerTempState.PLAYER_TEMPSTATE_1) ? true : false;
	}

	public float GetAnimationState(){
		float animTime = 0f;
		// Queues player_pack_to_active and returns the normalized time of the returned state, or 0
		// when no state comes back.
		if(gameObject.GetComponent<Animation>().PlayQueued("player_pack_to_active") != null){
			return gameObject.GetComponent<Animation>().PlayQueued("player_pack_to_active").normalizedTime;
		}
		return animTime;
	}

	public void FinishAnimationState(){
		if(gameObject.GetComponent<Animation>().PlayQueued("player_pack_to_active") != null){
			gameObject.GetComponent<Animation>().PlayQueued("player_pack_to_active").normalizedTime = 1f;
		}
	}

	public override PlayerState State 
	{
		get
		{
			// The temp flag overrides the stored state for every reader of State.
			if(IsInTempState()){
				return PlayerState.PLAYER_STATE_SEEN;
			}
			return state;
		}
		set
		{
			state = value;
		}
	}
}
