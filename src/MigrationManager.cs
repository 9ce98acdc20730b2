/*
 * Links the anonymous player account with an FB login, asking the server whether the two accounts
 * must be merged and letting the player choose which one to keep. checkMigrate starts a chain: FB
 * login, profile fetch, server check, then either a choice dialog or a reload of the loading
 * scene. A touch-blocking overlay covers the screen from the start of the chain until the server
 * answers or a step fails. After a choice, confirmedMigrate sends it to the server, and
 * doMigrateCallback notifies OnMigrate subscribers and reloads the loading scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using Facebook.Unity;

public class MigrationManager : MonoBehaviour
{
		public GameObject migrateCreateDialog;
		public GameObject overlayToBlockTouch;
		private GameObject overlay;
		/// <summary>
		/// Scene name when the check started; the choice dialog is skipped if the player has since
		/// left that scene.
		/// </summary>
		private string migrateAttemptedLevel = string.Empty;
		/// <summary>
		/// Blocks a second check until the login callback arrives.
		/// </summary>
		private bool checkMigrateInProgress = false;
		public Animation dbAnim;
		private static MigrationManager instance = null;
	/// <summary>
	/// Flipped on every failed FB login.
	/// </summary>
	public static bool checkFB = true;
		void Awake ()
		{
				DontDestroyOnLoad (this);
		}

		public class MigrateData
		{
			public bool success;
			public bool migrateRequired;
			public MigrateInfo fbInfo;
			public MigrateInfo anonInfo;


			/// <summary>
			/// Maps the plain fields with JsonMapper, then reads both chip values separately
			/// through Util.GetDoubleFromJsonData. If a read throws, the exception is only logged
			/// and the object is returned with any chip value not yet read left at its default.
			/// </summary>
			public static MigrateData ToObject (JsonData json)
			{
				MigrateData retObj = JsonMapper.ToObject<MigrateData> (json.ToJson ());


				try{
					retObj.fbInfo.Chips = Util.GetDoubleFromJsonData (json 	["fbInfo"]["chips"]);
					retObj.anonInfo.Chips = Util.GetDoubleFromJsonData (json ["anonInfo"]["chips"]);
				} catch (Exception e) {
					Util.Log ("Exception on migrate" + e);
				}
				return retObj;

			}

		}

		public class MigrateInfo
		{
			public string name;
			public ulong level;
		public double Chips;
			public string pic;
		}

		public static MigrationManager Instance {
				get {
			
			
						if (instance == null) {
								MigrationManager manager = (MigrationManager)FindObjectOfType (typeof(MigrationManager));
								if (manager != null) {
										instance = manager;
								} else {
										Util.LogWarning ("MigrationManager is not attached to a gameobject");
								}
						}
			
						return instance;
				}
		}

		public ExitToLobby confirmDialog;

		/// <summary>
		/// Starts the FB login chain unless one is already running; migratedFrom picks which flow
		/// the login result is logged under.
		/// </summary>
		public void checkMigrate (int migratedFrom = 0)
		{
	
			if (!checkMigrateInProgress) {	
				migrateAttemptedLevel=GameManager.Instance.GetLoadedLevelName ();
				checkMigrateInProgress = true;
				AddOverlayToBlockTouch ();
			
				this.migratedFrom = migratedFrom;

				LoginManager.Instance.ConnectToFb (loginCallback);
			}
		}

		/// <summary>
		/// Success keeps the overlay up for the profile and server steps, while failure removes it.
		/// migratedFrom is reset to 0 afterwards, so each checkMigrate call must pass its own
		/// value.
		/// </summary>
		protected void loginCallback (ILoginResult result)
		{
				checkMigrateInProgress = false;
			LoginManager.IsFacebookLoginInitiated = false;
				if (LoginManager.Instance.IsConnectedToFB ()) {
						Util.Log ("logged in to fb");

						FBWrapper.Instance.GetProfileData (FBProfileAPICallback);
					string level = GameManager.Instance.GetLoadedLevelName ();
					if (migratedFrom == 4 && MFSManager.Instance.lcbMode) {
							StartCoroutine (StatsManager.Instance.LogCountSample ("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName (), "lcb", "fb", "success", string.Empty, GameManager.Instance.GetUser ().level, 0, (long)GameManager.Instance.GetUser ().ChipsCur, 0));
					} else if (migratedFrom == 2) {
							StartCoroutine (StatsManager.Instance.LogCountSample ("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName (), "fb", "success", string.Empty, string.Empty, 0, 0, 0, 0));
					} else if (migratedFrom == 6 || migratedFrom == 7) {
							StartCoroutine (StatsManager.Instance.LogCountSample ("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName (), "fb", "success", string.Empty, string.Empty, 0, 0, 0, 0));
							GameSocketManager.Instance.CloseConnection (true);
					}

					// In a game scene the game socket connection is closed after login.
					if (level.StartsWith ("game")) {
							GameSocketManager.Instance.CloseConnection (true);
					}


				} else {
						Util.Log ("Login to fb Failed");
					if (checkFB) {
						checkFB = false;
					} else{
						checkFB = true;
					}
						DestroyOverlayToBlockTouch ();
					if (migratedFrom == 4 && MFSManager.Instance.lcbMode) {
							StartCoroutine (StatsManager.Instance.LogCountSample ("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName (), "lcb", "fb", "fail", string.Empty, GameManager.Instance.GetUser ().level, 0, (long)GameManager.Instance.GetUser ().ChipsCur, 0));
					} else if (migratedFrom == 2) {
							StartCoroutine (StatsManager.Instance.LogCountSample ("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName (), "fb", "fail", string.Empty, string.Empty, 0, 0, 0, 0));
					}
				}

				migratedFrom = 0;
		}

		private void FBProfileAPICallback (IResult result)
		{
				Util.Log ("FBProfileAPICallback");
				// A profile error ends the chain and removes the overlay.
				if (result.Error != null) {


						DestroyOverlayToBlockTouch ();
		
						Util.LogError (result.Error);
						return;
				}

				Dictionary<string, string> dictFBData = FBWrapper.Instance.DeserializeJSONProfile (result.RawResult);
				// Sends the FB user id and the profile fields to the server check.
				StartCoroutine (LoginManager.Instance.CheckMigrate (CheckMigrateCallback, AccessToken.CurrentAccessToken.UserId, dictFBData));
		}

		/// <summary>
		/// Removes the overlay first whatever the answer; a non-success message ends the flow with
		/// nothing shown.
		/// </summary>
		private void CheckMigrateCallback (string msg, JsonData jData)
		{
				DestroyOverlayToBlockTouch ();


				if (msg == "success") {
						MigrateData mdata = MigrateData.ToObject (jData ["Data"]);	

						if (mdata.migrateRequired) {
							if (!migrateAttemptedLevel.Equals (GameManager.Instance.GetLoadedLevelName ())) {
								return;
							}
							// Null when a dialog is already on screen, so repeated checks show at
							// most one.
							GameObject diag = CreateMigrateDialog ();
							if (diag == null) {
								return;
							}

								MigrateOptionController.MigrateInfo migrateInfo = new MigrateOptionController.MigrateInfo (); 
								migrateInfo.name = mdata.fbInfo.name;
								migrateInfo.chips = mdata.fbInfo.Chips;
								migrateInfo.level = mdata.fbInfo.level;
								migrateInfo.pic = mdata.fbInfo.pic;


								MigrateOptionController.MigrateInfo loginInfo = new MigrateOptionController.MigrateInfo (); 
								loginInfo.name = mdata.anonInfo.name;
								loginInfo.chips = mdata.anonInfo.Chips;
								loginInfo.level = mdata.anonInfo.level;
								loginInfo.pic = mdata.anonInfo.pic;


								MigrateController migrateController = diag.GetComponent<MigrateController> ();
								migrateController.InitAccountData (migrateInfo, loginInfo);

						} else {

							// No merge needed, so the game reloads from the loading scene.
							Application.LoadLevel ("loading");
						}
			
				}

		}

		/// <summary>
		/// Dismissing the choice logs out of FB and allows a later dialog.
		/// </summary>
		public void MigrateClosed ()
		{
				FB.LogOut ();
				migrateShown = false;
				GameManager.Instance.DequeueInviteOnMigrateFail ();
		}

		public void confirmedMigrate ()
		{

				// Closes a persistent socket before the account is switched.
				if (RuntimeManager.Instance.ShouldCreatePersistentSocket () && GameSocketManager.Instance.isSocketConnected) {
						GameSocketManager.Instance.CloseConnection (true);
						GameSocketManager.Instance.isSocketConnected = false;
				}

		
				StartCoroutine (LoginManager.Instance.DoMigrate (doMigrateCallback, AccessToken.CurrentAccessToken.UserId, migrateTo));
				// Allows a later dialog; migrateTo must have been set by MigrateToFb or
				// MigrateToAnon before this confirm.
				migrateShown = false;
				 

		}

		/// <summary>
		/// Runs the same way for every message: resets the stored server time and the leaderboard
		/// first-time flag, notifies subscribers, then reloads.
		/// </summary>
		private void doMigrateCallback (string msg, JsonData jData)
		{
				
			Util.SetPreferenceAsLong(Globals.SERVER_TIME_PREF,0);
			LeaderboardManager.leaderBoardFirstTimeFlag = true;
				if (OnMigrate != null) {
						OnMigrate ();
				}
				Application.LoadLevel ("loading");
		}

		string migrateTo;
	bool migrateShown = false;
		public void MigrateToFb ()
		{
				migrateTo = "fb";

				ShowConfirmDialog ();
		}
	
		public void MigrateToAnon ()
		{
				migrateTo = "anon";

				ShowConfirmDialog ();
		}


		/// <summary>
		/// Parents to PopupPanel when it exists, else to UI Root. Only the latest overlay is
		/// referenced, so DestroyOverlayToBlockTouch removes just that one.
		/// </summary>
		public void AddOverlayToBlockTouch ()
		{


			GameObject popupPanel = GameObject.Find ("PopupPanel");	
			if(!popupPanel) {
				popupPanel = GameObject.Find ("UI Root");	
				
			}
			overlay = NGUITools.AddChild (popupPanel, overlayToBlockTouch);
				overlay.transform.localPosition = overlayToBlockTouch.transform.localPosition;

		}

		public void DestroyOverlayToBlockTouch ()
		{

				if (overlay != null) {
						Destroy (overlay);
				}


		}

		public void ShowConfirmDialog ()
		{

		
			GameObject popupPanel = GameObject.Find ("PopupPanel");	
			if(!popupPanel) {
				popupPanel = GameObject.Find ("UI Root");	
				
			}
	
				GameObject migrateDialog = NGUITools.AddChild (popupPanel, confirmDialog.gameObject);
				migrateDialog.GetComponent<ExitToLobby> ().YesCallback = confirmedMigrate;
				migrateDialog.GetComponent<ExitToLobby> ().Message = "Are you sure you want to go ahead with this account?";
				migrateDialog.GetComponent<ExitToLobby> ().overlay.gameObject.SetActive (true);

		}

		private GameObject CreateMigrateDialog ()
		{

				if (migrateShown) {
						return null;
				}
		

				GameObject popupPanel = GameObject.Find ("PopupPanel");	
				if(!popupPanel) {
				popupPanel = GameObject.Find ("UI Root");	
				
			}
			GameObject retObj = NGUITools.AddChild (popupPanel, migrateCreateDialog);
				migrateShown = true;

				return retObj;
		}



		/// <summary>
		/// Raised once per finished migration request, before the loading scene is loaded.
		/// </summary>
		public static System.Action OnMigrate;
		int migratedFrom;
}
