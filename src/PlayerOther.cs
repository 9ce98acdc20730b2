/*
 * Represents another player's seat. It mirrors that player's state from server data and plays the
 * join, leave, bet, pack, sideshow and flexi card-change animations. It holds no chips of its own:
 * HasBetAmount and RemoveBetAmount return false, and the user-data setters do nothing.
 * UpdateStatus records the old state and applies the new data through Init. It then shows either
 * an empty seat with an invite icon or a "Sit here!" prompt, or sets up an occupied seat once and
 * animates the state change. Reset clears identity and seat, then calls UpdateStatus(null) to
 * redraw the seat.
 */
using System;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerOther : Player
{
	/// <summary>
	/// Set through StartInviteHBAnimation and StopInviteHBAnimation, and read on every frame by
	/// Update.
	/// </summary>
	private bool startHBAnim = false;
	/// <summary>
	/// Created on the first card change and reused afterwards. It is parented under profilePanel.
	/// </summary>
	private GameObject flexiGlowComponent;

	public PlayerOther()
	{
	}

	public bool StartHBAnim
	{
		get { 
			return startHBAnim; 
		}
		set { 
			startHBAnim = value; 
		}
	}

	void Start()
	{
		cards.SetIntegerParamPlayer(gameObject.name);
		chipTweener = new ChipTweener(1);
	}

	//Used when user fling down the players cards, this is to stop the winner cards gliw animation
	public void SetAnimationDone()
	{
		// Update writes the status text after a finished tween only while winAnimationDone is
		// true, so setting it lets the label leave the won amount.
		winAnimationDone = true;
	}

	//Should be called exactly once after all data is already updated
	public override void DoWinAction(JsonData input)
	{
		if (uid == (string)input["XtraData"]["uid"])
		{
			// Clearing the flag holds the label on the final tweened amount until SetAnimationDone
			// or Reset sets it again.
			winAnimationDone = false;
			
			DoWinAnimation();
			
			StartCoroutine(TweenChipsAsync(true, input));
		}
	}

	//Actions of the systems based on server requests
	public override void DoAction(Message msg, object data)
	{
		switch (msg)
		{
			case Message.MESSAGE_GAMEACTION_BLIND:
			{
				// Here data is a bare bool, not the dictionary PlayerMe receives.
				DoBetAnimation((bool)data);
			}
			break;
			
			case Message.MESSAGE_GAMEACTION_CHAAL:
			{
				DoBetAnimation((bool)data);
			}
			break;
			case Message.MESSAGE_GAMEACTION_TIPDEALER:
			{
				DoBetAnimation(true);
			}
			break;

			case Message.MESSAGE_PLAYER_LEFT:
			{
				if(gift != null){
					Destroy(gift);
				}
				DoLeaveAnimation();
			}
			break;
		
			case Message.MESSAGE_PLAYER_JOINED:
			{
				DoJoinAnimation();
			}
			break;
			case Message.MESSAGE_GAMEACTION_SIDESHOW:
			{
				SoundManager.Instance.PlaySound("sfx/SideShowRequest");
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
				JsonData Data = (JsonData)data;
				DoWinAction(Data);
				// Other players' cards always take the sideshow-to-pack path, whatever their blind
				// state.
				cards.SideShowToPack(3);
			}
			break;
			case Message.MESSAGE_GAMEACTION_SHOW:
			{
				StopTurn(false);
			}
			break;
			case Message.MESSAGE_GAMEACTION_CHAT:
			{
				ShowText((string)data, 2.0f);
			}
			break;
			case Message.MESSAGE_GAMEACTION_SIDESHOW_CANCEL:
			{
				StartCoroutine(DisableSideShowAnimation());
			}
			break;
			case Message.MESSAGE_GAMEACTION_CHANGE_CARDS:
			{
				DoBetAnimation(false);

				if (flexiGlowComponent == null) {
					//Get the glow component from game flexi and set it to profile panel
					GameFlexi game = (GameFlexi)GameManager.Instance.GetGame();
					flexiGlowComponent = NGUITools.AddChild(profilePanel , game.flexiGlowPrefab.gameObject);
					flexiGlowComponent.transform.localPosition = new Vector3(0,0,0);
					// Placed at the profile panel's local origin and given the prefab's own scale.
					flexiGlowComponent.transform.localScale = game.flexiGlowPrefab.gameObject.transform.localScale;
				}

				flexiGlowComponent.gameObject.SetActive(true);
				playerStatusText = "Flexi";
				// Started by name so that StopFlexiAnimation can stop it with the matching string
				// overload.
				StartCoroutine("HandleChangeCards");
			}
			break;

		}
	}

	/// <summary>
	/// Takes about two seconds in two one-second steps: fold the seen cards, deal new seen cards,
	/// then hide the glow and restore the status text.
	/// </summary>
	private IEnumerator HandleChangeCards() {
		cards.SeenToPack();
		yield return new WaitForSeconds(1.0f);
		cards.DealToSeen();
		yield return new WaitForSeconds(1.0f);
		flexiGlowComponent.gameObject.SetActive(false);
		playerStatusText = GetStatus();
	}

	private void StopFlexiAnimation() {
		StopCoroutine("HandleChangeCards");
		if(flexiGlowComponent != null) {
			flexiGlowComponent.gameObject.SetActive(false);
		}
	}

	public override bool RemoveBetAmount(double amount){
		return false;
	}

	public override bool HasBetAmount(double amount){
		return false;
	}
	
	public override void UpdateData(JsonData player)
	{
		Init(player);
	}
	
	//Used when the table is reloading
	public override void Reload()
	{
		// Stops any pending card change first, so it cannot move cards or the glow after the
		// reload.
		StopFlexiAnimation();
		if (seatPos != -1)
		{
			// Reads the stored field directly, since other players have no temp state.
			switch (state)
			{
				case PlayerState.PLAYER_STATE_SEEN:
				case PlayerState.PLAYER_STATE_BLIND:
				{
					packPanel.SetActive(false);
					GetComponent<Animation>().PlayQueued("player_pack_to_active").normalizedTime = 1f;
					ResetCards();
					SetCards();
					profilePanel.transform.localScale = new Vector3(1f,1f,1f);
				}break;
				case PlayerState.PLAYER_STATE_SPECTATOR :
				{
					packPanel.SetActive(false);
					ResetCards();
					SetCards();
				}break;
				case PlayerState.PLAYER_STATE_PACKED :
				{
					packPanel.SetActive(true);
					ResetCards();
				}break;
			}
			ShowPic(true);
			StopTurn(true);
			StopAllAnimations();
			RemoveBanner();
			Util.SetActive(invite_icon.gameObject, false);
			Util.SetActive(outer_ring.gameObject, false);
		} else {
			// An empty seat shows the invite icon and ring and hides the join arrow and pack
			// panel.
			Util.SetActive(invite_icon.gameObject, true);
			join_arrow.GetComponent<Animation>().Stop();
			join_arrow.gameObject.SetActive(false);
			playerStatusText = GetStatus();
			Util.SetActive(packPanel.gameObject, false);
			Util.SetActive(outer_ring.gameObject, true);
			Util.SetActive(player_status.gameObject, true);
			ShowPic(false);
		}
		playerStatusText = GetStatus();
	}

	public override void SetCards()
	{
		Util.Log("In set cards..." + state + " " + name);
		switch (state)
		{
			
			case PlayerState.PLAYER_STATE_BLIND:
				// In the allopen level, a blind player's cards use the seen-to-pack clip name.
				if (GameManager.Instance.GetLoadedLevelName() == "game_allopen") {
					cards.SetCards("cards_seen_to_pack");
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
		PlayerState prevState = state;

		//Update with new data
		UpdateData(player);

		// Without a current game, nothing beyond the data update happens.
		if (GameManager.Instance.GetGame() == null)
			return;

		if (seatPos == -1)
		{
			// Outside seat selection, the seat shows the invite icon, unless its object name ends
			// in "dummy". During selection in a public game without a private invite, the seat
			// shows the animated join arrow and "Sit here!".
			if (GameManager.Instance.GetGame().InSeatSelection() == false) {
				if (gameObject.name.EndsWith ("dummy") == false) {
					this.gameObject.SetActive (true);
					Util.SetActive (invite_icon.gameObject, true);
					join_arrow.GetComponent<Animation> ().Stop ();
					join_arrow.gameObject.SetActive (false);
					playerStatusText = GetStatus ();
				}
			} else if ((!PrivateGameManager.Instance.PrivateGame) && (!GameSocketManager.Instance.PrivateInvite )) {
				Util.SetActive (invite_icon.gameObject, false);
				join_arrow.GetComponent<Animation>().Play();
				join_arrow.gameObject.SetActive (true);
				playerStatusText = "Sit here!";
			}
			Util.SetActive(packPanel.gameObject, false);
			Util.SetActive(outer_ring.gameObject, true);
			Util.SetActive(player_status.gameObject, true);
			ShowPic(false);
		}
		else
		{
			// isSetup makes the panel activation run once per occupant; Reset clears it.
			if (isSetup == false && gameObject.name.EndsWith ("dummy") == false) {
				//if not active, activate it. If the player panel is already active no issues will arise
				this.gameObject.SetActive(true);
				Util.SetActive(invite_icon.gameObject, false);
				Util.SetActive(outer_ring.gameObject, false);
				join_arrow.GetComponent<Animation>().Stop();
				join_arrow.gameObject.SetActive(false);
				ResetCards();
				ShowPic(true);
				isSetup = true;
			}
			playerStatusText = GetStatus();
			
			if (init)
			{
				StopTurn(false);

				ResetCards();

				// Unlike PlayerMe, this checks whether the specific clip is playing rather than
				// any clip.
				if(state == PlayerState.PLAYER_STATE_UNKNOWN){
					if(!GetComponent<Animation>().IsPlaying("player_join")){
						GetComponent<Animation>().PlayQueued("player_join").normalizedTime = 1f;
					}
				} else {
					if(!GetComponent<Animation>().IsPlaying("player_pack_to_active")){
						GetComponent<Animation>().PlayQueued("player_pack_to_active").normalizedTime = 1f;
					}
				}

				packPanel.SetActive(false);
				// On init the status label shows the player's name.
				playerStatusText = name;
				return ;
			}
			
			if (prevState != State)
			{
				switch (State)
				{
				
				case PlayerState.PLAYER_STATE_SEEN:
				case PlayerState.PLAYER_STATE_BLIND :
						UpdateCardAnimation(prevState);
					packPanel.SetActive(false);
					break;
				
				case PlayerState.PLAYER_STATE_PACKED :
					//fling the card to decknuo
					StopFlexiAnimation();
					UpdateCardAnimation(prevState);
					packPanel.SetActive(true);
					GetComponent<Animation>().PlayQueued("player_pack");
					StopTurn(false);

					//If state was set to unknown, ignore.
					if(prevState == PlayerState.PLAYER_STATE_UNKNOWN){
						Util.Log("Avoiding pack sound again when transitioning from Player state unknown in the table.");
					} else {
						SoundManager.Instance.PlaySound("sfx/Pack");
					}
					break;

				default :
					packPanel.SetActive(false);
					break;
				}
			} else {
				//don't update anything, if cards are not set up
				if (!cards.gameObject.activeSelf && IsInGame())
				{
					UpdateCardAnimation(PlayerState.PLAYER_STATE_UNKNOWN);
					return;
				}
			}
		}
	}
	
	public override void DoStatusAmountAnim(double currentAmount, double prevChipsAmount, bool shouldWait = true){
		chipTweener.SetFinalValue(currentAmount, prevChipsAmount);
	}
	
	private IEnumerator TweenChipsAsync(bool shouldWait, JsonData input){
		if(shouldWait){
			yield return new WaitForSeconds(1.2f);
		}
		
		// Reads the winner's chips from XtraData.cc instead of a user object. With cc 2000 and a
		// pot of 500, the tween runs from 1500 to 2000.
		double currentAmount = Util.GetDoubleFromJsonData(input["XtraData"]["cc"]);
		double prevChipsAmount = currentAmount - GameManager.Instance.GetGame().Pot;
		
		DoStatusAmountAnim(currentAmount, prevChipsAmount);
	}

	public override bool IsInitialized()
	{
		return true;
	}

	public override void Reset()
	{
		Util.Log("Resetting Player with uid : " + uid);
		StopTurn(false);

		if (state == PlayerState.PLAYER_STATE_UNKNOWN) {
			if(!GetComponent<Animation>().IsPlaying("player_join")){
				GetComponent<Animation>().PlayQueued("player_join").normalizedTime = 1f;
			}
		} else {
			if(!GetComponent<Animation>().IsPlaying("player_pack_to_active")){
				GetComponent<Animation>().PlayQueued("player_pack_to_active").normalizedTime = 1f;
			}
		}

		StopAllAnimations();
		ShowPic(false);
		isSetup = false;
		// Together with seatPos -1, this readies the closing UpdateStatus(null, false) call to
		// redraw the seat as empty.
		uid = "";
		name = "";
		seatPos = -1;
		chipsLost = 0;
		chipsWon = 0;
		state = PlayerState.PLAYER_STATE_UNKNOWN;
		ClearjumpOverlay();
		ResetCards();

		winAnimationDone = true;			//in case top be good for other players so winner animation doesnt glitch
		UpdateStatus(null, false);
	}

	public override void SetUserData(JsonData data){
	}

	public override void UpdateUserData(){
	}

	public override string Name
	{
		get
		{
			return Util.UppercaseFirst(name);
		}
		set
		{
			name = value;
		}
	}

	void Update(){
		// A finished tween shows the status text, gated by winAnimationDone. A running tween shows
		// its amount except in nolimits. Before Start creates the tweener, the status text is
		// shown.
		if(chipTweener != null && chipTweener.IsFinished()){
			if(winAnimationDone){
				statusLbl.text = playerStatusText;
			}
		} else if(chipTweener != null){
			//Hack for nolimits which doesnt show amount below table
			if(GameManager.Instance.GType != "nolimits") {
				statusLbl.text = chipTweener.GetAbrAmount() + " Chips";
			}
		} else {
			statusLbl.text = playerStatusText;
		}
		// Runs on every frame, so Play is called each frame while StartHBAnim stays true.
		RunHBAnim(StartHBAnim);
	}

	public override void StartInviteHBAnimation(){
		StartHBAnim = true;
	}

	private void RunHBAnim(bool run){
		// Acts only while the invite icon is visible. Starting the heartbeat also hides the pack
		// panel.
		if(invite_icon.gameObject.activeSelf){
			UnityEngine.Animation anim = invite_icon.gameObject.GetComponent<UnityEngine.Animation>();
			if(anim != null){
				if(run)
				{
					//Playing set of HB animation is directly in the Update function
					packPanel.gameObject.SetActive(false);
					anim.Play();
					anim.enabled = true;
				}
				else
				{
					//Stop HB animation
					anim.Stop();
					anim.enabled = false;
				}
			}
		}
	}
	
	public override void StopInviteHBAnimation(){
		StartHBAnim = false;
	}

	public void UpdateStatusLabel(){
		// Only departed or unknown seats refresh their status text here.
		if(state == PlayerState.PLAYER_STATE_LEFT || state == PlayerState.PLAYER_STATE_UNKNOWN){
			playerStatusText = GetStatus();
		}
	}

	public override PlayerState State 
	{
		get
		{
			return state;
		}
		set
		{
			state = value;
		}
	}

	public override void DisplayJumpOverlay()
	{
		// Both overlay methods tolerate a missing JumpOverlay.
		if(JumpOverlay!=null)
			JumpOverlay.gameObject.SetActive(true);
	}

	public override void ClearjumpOverlay()
	{
		if(JumpOverlay!=null)
			JumpOverlay.gameObject.SetActive(false);
	}
}
