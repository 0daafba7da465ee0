/*
 * Connects the game to PlayFab and Facebook. It logs in with the Android device ID and copies the
 * returned profile, currency, title data, save data and inventory into PlayFabData.SERVERDATA and
 * SaveManager.SAVEDATA. From that shared state it drives the account, name change, Facebook link
 * and rankings UI. Server calls are asynchronous, so work continues in callbacks that write the
 * shared state and then toggle UI objects or load the menu scene. The static login path touches no
 * UI and reports completion only through a flag that callers poll. Save data travels both ways as
 * one JSON string under the SAVEDATA user data key, built from and unpacked into parallel key and
 * value lists.
 */
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PLAYFABManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake; the last instance to wake replaces any earlier one.
	/// </summary>
	public static PLAYFABManager INSTANCE;

	/// <summary>
	/// The account panel has an offline and an online variant; the offline one shows either the
	/// wifi icon or the reload icon.
	/// </summary>
	public GameObject accountPanelOfflineMode;
	public GameObject accountPanelOnlineMode;
	public GameObject accountPanelOfflineReloadIcon;
	public GameObject accountPanelOfflineWifiIcon;

	/// <summary>
	/// These two price labels are swapped once the free rename has been used.
	/// </summary>
	public GameObject changeNameFreeLabel;
	public GameObject changeName100CoinsLabel;
	public GameObject changeNamePanel;
	public GameObject linkFacebookButton;
	public GameObject reward500Label;
	public GameObject facebookConnectedLabel;

	public GameObject reLinkFacebookDialog;
	public GameObject reLinkFacebookReloadIcon;

	public GameObject errorDialog;

	public GameObject speedBreakPanel;

	/// <summary>
	/// rankingsItemPanel is cloned once per leaderboard row into rankingsContentPanel, whose height
	/// is resized to fit the rows.
	/// </summary>
	public GameObject rankingsContentPanel;
	public GameObject rankingsItemPanel;
	public GameObject rankingsScrollBar;
	public GameObject loadingRankingPanel;
	public GameObject playerOwnRankingPanel;
	public GameObject playerUnrankedLabel;
	public GameObject playerOwnRankingContainer;

	public Button changeNameButton;
	public Button proceedLinkButton;

	/// <summary>
	/// Plays PremiumCoinPanelDisable in offline mode and TwinkleAnimation in online mode.
	/// </summary>
	public Animator premiumCoinsPanel;

	public Text accountDetailsPlayerName;
	public Text accountDetailsPlayerID;
	public Text premiumCoinsLabel;
	public Text changeNameMessage;
	public Text errorDescription;
	public Text nextResetLabel;

	public Image profilePanelImage;
	public Image profileDetailsPanelImage;

	public Sprite rankingSelfBackground;

	public InputField changeNameInput;

	public GameObject noInternetConnectionDialog;

	/// <summary>
	/// Reset to false when a device login starts and set to true by both the success and the
	/// failure callback, so it means finished, not succeeded; accountOnline holds the outcome.
	/// </summary>
	private static bool androidLoginRequestDone = false;

	/// <summary>
	/// Statistic name of the last leaderboard requested, kept so the follow-up around-player
	/// request in LeaderBoardRequestSuccess asks for the same board.
	/// </summary>
	private string currentFetchedLeaderboard;
	/// <summary>
	/// True from the moment GetLeaderboardResults sends a request until its success or failure
	/// callback runs.
	/// </summary>
	public bool isRankingLoading = false;

    public void Awake()
    {
		INSTANCE = this;
    }

	/// <summary>
	/// Static, so it runs without a scene instance. It starts the Facebook SDK when needed, but
	/// FB.Init completes asynchronously, so the SDK may not be ready when the login callback
	/// reaches GetFacebookProfileImage, which then does nothing.
	/// </summary>
	public static void PlayfabLoginAndroid() {

		androidLoginRequestDone = false;

		if (!FB.IsInitialized) {
			FB.Init ();
		}

		// One request both logs in and, through InfoRequestParameters, returns every piece of
		// account data the callback copies, so no further calls are needed. CreateAccount
		// registers a new account on a device's first login.
		var request = new LoginWithAndroidDeviceIDRequest {
			AndroidDevice = SystemInfo.deviceModel,
			InfoRequestParameters = new GetPlayerCombinedInfoRequestParams {
				GetPlayerProfile = true,
				GetUserVirtualCurrency = true,
				GetUserData = true,
				GetUserReadOnlyData = true,
				GetUserAccountInfo = true,
				GetTitleData = true,
				GetUserInventory = true
			},
			AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
			CreateAccount = true,
			TitleId = "YOUR_TITLE_ID"
		};
		PlayFabClientAPI.LoginWithAndroidDeviceID(request, OnAndroidLoginCompleted, OnAndroidLoginFailed);
	}

	public static bool IsAndroidLoginRequestDone()
	{
		return androidLoginRequestDone;
	}

	private static void OnAndroidLoginCompleted(LoginResult result) {

		string androidPlayerName = string.Empty;

		// Only a brand-new account gets a generated name; the int form of Random.Range excludes
		// the upper bound, so names run from Player100000 to Player999998. The display name update
		// has no callbacks, so a failure there goes unnoticed while the local name stays set.
		if(result.NewlyCreated) {

			androidPlayerName = "Player" + UnityEngine.Random.Range(100000, 999999);

			PlayFabData.SERVERDATA.playerName = androidPlayerName;

			PlayFabClientAPI.UpdateUserTitleDisplayName (new UpdateUserTitleDisplayNameRequest {
				DisplayName = androidPlayerName
			}, null, null);
		}

		PlayFabData.SERVERDATA.playFabID = result.PlayFabId;

		if (result.InfoResultPayload.PlayerProfile != null) {

			// The ?? keeps the name generated above when the profile carries no display name.
			PlayFabData.SERVERDATA.playerName = result.InfoResultPayload.PlayerProfile.DisplayName ?? PlayFabData.SERVERDATA.playerName;
			PlayFabData.SERVERDATA.playerID = "PLAYERID : " + result.InfoResultPayload.PlayerProfile.PlayerId;
			PlayFabData.SERVERDATA.avatarURL = result.InfoResultPayload.PlayerProfile.AvatarUrl;
			// facebookID is only overwritten when a Facebook link exists; otherwise it keeps its
			// earlier value, which the check before GetFacebookProfileImage compares with
			// string.Empty.
			if (result.InfoResultPayload.AccountInfo.FacebookInfo != null) {
				PlayFabData.SERVERDATA.facebookID = result.InfoResultPayload.AccountInfo.FacebookInfo.FacebookId;
			}
		}

		if (result.InfoResultPayload.TitleData.Count > 0) {
			if (result.InfoResultPayload.TitleData.ContainsKey ("SPEEDBREAKLEVELS")) {
				string speedbreakData = result.InfoResultPayload.TitleData ["SPEEDBREAKLEVELS"];
				// SPEEDBREAKLEVELS is a JSON object of strings; ShowAccountPanelOnlineMode reads
				// each value as a scene object name and each key as the challenge label.
				PlayFabData.SERVERDATA.speedBreakLevels = PlayFabSimpleJson.DeserializeObject<Dictionary<string, string>> (speedbreakData); 
			}
		}

		if (result.InfoResultPayload.UserVirtualCurrency.Count > 0) {
			PlayFabData.SERVERDATA.premiumCoins = result.InfoResultPayload.UserVirtualCurrency ["PC"];
		}


		// Together with the check below, exactly one load happens. If the SAVEDATA key exists, the
		// stored save is loaded. Otherwise an empty string is passed, which clears every local
		// list, so an account without a server save replaces local progress with nothing.
		if (result.InfoResultPayload.UserData.Count > 0) {
			if (result.InfoResultPayload.UserData.ContainsKey ("SAVEDATA")) {
				LoadServerSaveToLocalSave (result.InfoResultPayload.UserData ["SAVEDATA"].Value);
			}
		}

		if (!result.InfoResultPayload.UserData.ContainsKey ("SAVEDATA")) {
			LoadServerSaveToLocalSave (string.Empty);
		}

		// CHANGENAME is read-only user data, so the client only reads it; ChangePlayerName treats
		// false as a free rename still available.
		if (result.InfoResultPayload.UserReadOnlyData.Count > 0 && result.InfoResultPayload.UserReadOnlyData.ContainsKey ("CHANGENAME")) {
			PlayFabData.SERVERDATA.nameChanged = Convert.ToBoolean (result.InfoResultPayload.UserReadOnlyData ["CHANGENAME"].Value);
		}

		// Starts the Graph lookup only when a Facebook ID is known; it fills avatarURL later,
		// which FetchProfilePic waits for.
		if (PlayFabData.SERVERDATA.facebookID != string.Empty) {

			GetFacebookProfileImage ();

		}

		// Inventory only raises booster flags; an item missing from this login does not clear a
		// flag set earlier in the session.
		if (result.InfoResultPayload.UserInventory.Count > 0) {
			foreach (var item in result.InfoResultPayload.UserInventory) {
				switch (item.ItemId) {
				case "booster.premiumcoin.level1":
					PlayFabData.SERVERDATA.premiumCoinBoosterLevel1 = true;
					break;
				case "booster.premiumcoin.level2":
					PlayFabData.SERVERDATA.premiumCoinBoosterLevel2 = true;
					break;
				case "booster.premiumcoin.level3":
					PlayFabData.SERVERDATA.premiumCoinBoosterLevel3 = true;
					break;
				}
			}
		}

		// Online is marked after every field is copied and just before the done flag, so code
		// polling IsAndroidLoginRequestDone sees the finished data.
		PlayFabData.SERVERDATA.accountOnline = true;

		androidLoginRequestDone = true;
	}

	/// <summary>
	/// Everything else in SERVERDATA is left untouched and the account is marked offline; the done
	/// flag is still set so waiting code can continue.
	/// </summary>
	private static void OnAndroidLoginFailed(PlayFabError error) {
		
		PlayFabData.SERVERDATA.accountOnline = false;

		androidLoginRequestDone = true;

		Debug.Log (error.GenerateErrorReport());
	}

	//Get Account Details When Launching Game
	public void GetPlayerAllGameDetails() {

		// There are three outcomes. With no network, the no-internet dialog opens. With a network
		// but no PlayFab session, the menu scene reloads with gameInitialLoading set. With a live
		// session, the same combined info as at login is fetched again and passed to
		// OnGetPlayerDataSuccess.
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			if (PlayFabClientAPI.IsClientLoggedIn()) {
				var request = new GetPlayerCombinedInfoRequest {
					PlayFabId = PlayFabData.SERVERDATA.playFabID,
					InfoRequestParameters = new GetPlayerCombinedInfoRequestParams {
						GetPlayerProfile = true,
						GetUserVirtualCurrency = true,
						GetUserData = true,
						GetUserReadOnlyData = true,
						GetUserAccountInfo = true,
						GetTitleData = true,
						GetUserInventory = true
					}
				};
				PlayFabClientAPI.GetPlayerCombinedInfo (request, OnGetPlayerDataSuccess, OnGetPlayerDataFailed);
			} else {

				LoadLevelManager llmInstance = GameObject.Find ("GameMenuManager").GetComponent<LoadLevelManager> ();
				llmInstance.gameInitialLoading = true;
				llmInstance.LoadLevel ("GameMenuScene");
			}
		} else {
			noInternetConnectionDialog.SetActive(true);
		}

	}

	//Reads Player Data and assigns it to PlayFabData
	private void OnGetPlayerDataSuccess(GetPlayerCombinedInfoResult result)
	{
		// Mirrors OnAndroidLoginCompleted with two visible differences. The display name is copied
		// without a fallback, so a profile without one sets playerName to null. No Facebook
		// picture lookup is started. It ends by loading the menu scene without setting
		// gameInitialLoading.
		PlayFabData.SERVERDATA.accountOnline = true;

		if (result.InfoResultPayload.PlayerProfile != null) {

			PlayFabData.SERVERDATA.playerName = result.InfoResultPayload.PlayerProfile.DisplayName;
			PlayFabData.SERVERDATA.playerID = "PLAYERID : " + result.InfoResultPayload.PlayerProfile.PlayerId;
			PlayFabData.SERVERDATA.avatarURL = result.InfoResultPayload.PlayerProfile.AvatarUrl;
			if (result.InfoResultPayload.AccountInfo.FacebookInfo != null) {
				PlayFabData.SERVERDATA.facebookID = result.InfoResultPayload.AccountInfo.FacebookInfo.FacebookId;
			}
		}

		if (result.InfoResultPayload.TitleData.Count > 0) {
			if (result.InfoResultPayload.TitleData.ContainsKey ("SPEEDBREAKLEVELS")) {
				string speedbreakData = result.InfoResultPayload.TitleData ["SPEEDBREAKLEVELS"];
				PlayFabData.SERVERDATA.speedBreakLevels = PlayFabSimpleJson.DeserializeObject<Dictionary<string,string>> (speedbreakData); 
			}
		}

		if (result.InfoResultPayload.UserVirtualCurrency.Count > 0) {
			PlayFabData.SERVERDATA.premiumCoins = result.InfoResultPayload.UserVirtualCurrency ["PC"];
		}

		if (result.InfoResultPayload.UserData.Count > 0) {
			if (result.InfoResultPayload.UserData.ContainsKey ("SAVEDATA")) {
				LoadServerSaveToLocalSave (result.InfoResultPayload.UserData ["SAVEDATA"].Value);
			}
		}

		if (!result.InfoResultPayload.UserData.ContainsKey ("SAVEDATA")) {
			LoadServerSaveToLocalSave (string.Empty);
		}


		if (result.InfoResultPayload.UserReadOnlyData.Count > 0 && result.InfoResultPayload.UserReadOnlyData.ContainsKey ("CHANGENAME")) {
			PlayFabData.SERVERDATA.nameChanged = Convert.ToBoolean (result.InfoResultPayload.UserReadOnlyData ["CHANGENAME"].Value);
		}


		if (result.InfoResultPayload.UserInventory.Count > 0) {
			foreach (var item in result.InfoResultPayload.UserInventory) {
				switch (item.ItemId) {
				case "booster.premiumcoin.level1":
					PlayFabData.SERVERDATA.premiumCoinBoosterLevel1 = true;
					break;
				case "booster.premiumcoin.level2":
					PlayFabData.SERVERDATA.premiumCoinBoosterLevel2 = true;
					break;
				case "booster.premiumcoin.level3":
					PlayFabData.SERVERDATA.premiumCoinBoosterLevel3 = true;
					break;
				}
			}
		}

		LoadLevelManager llmInstance = GameObject.Find ("GameMenuManager").GetComponent<LoadLevelManager> ();
		llmInstance.LoadLevel ("GameMenuScene");

	}

	/// <summary>
	/// The account panel switches to offline mode and the no-internet dialog opens; no scene is
	/// loaded, so the player stays where they are.
	/// </summary>
	private void OnGetPlayerDataFailed(PlayFabError error)
	{
		ShowAccountPanelOfflineMode ();
		PlayFabData.SERVERDATA.accountOnline = false;
		noInternetConnectionDialog.SetActive (true);
    }

	//Updates Server Save File Data
	public static void UploadSaveDataPlayFabServer() {

		// Does nothing while offline. Each pair of parallel lists becomes one inner dictionary,
		// with key i paired with value i. Every value list must therefore be at least as long as
		// its key list, and a repeated key makes Dictionary.Add throw.
		if (PlayFabData.SERVERDATA.accountOnline) {
			
			Dictionary<string, Dictionary<string, int>> saveDataToUpload = new Dictionary<string, Dictionary<string, int>> ();
			Dictionary<string, int> blockPediaDictionary = new Dictionary<string, int> ();
			Dictionary<string, int> hammerPediaDictionary = new Dictionary<string, int> ();
			Dictionary<string, int> prologueDictionary = new Dictionary<string, int> ();

			for (int i = 0; i < SaveManager.SAVEDATA.BLOCKPEDIADATAKEY.Count; i++) {
				blockPediaDictionary.Add (SaveManager.SAVEDATA.BLOCKPEDIADATAKEY [i], SaveManager.SAVEDATA.BLOCKPEDIAVALUE [i]);
			}
			for (int i = 0; i < SaveManager.SAVEDATA.HAMMERPEDIADATAKEY.Count; i++) {
				hammerPediaDictionary.Add (SaveManager.SAVEDATA.HAMMERPEDIADATAKEY [i], SaveManager.SAVEDATA.HAMMERPEDIAVALUE [i]);
			}
			for (int i = 0; i < SaveManager.SAVEDATA.PROLOGUEDATAKEY.Count; i++) {
				prologueDictionary.Add (SaveManager.SAVEDATA.PROLOGUEDATAKEY [i], SaveManager.SAVEDATA.PROLOGUEDATAVALUE [i]);
			}

			saveDataToUpload.Add ("BLOCKPEDIADATA", blockPediaDictionary);
			saveDataToUpload.Add ("HAMMERPEDIADATA", hammerPediaDictionary);
			saveDataToUpload.Add ("PROLOGUEDATA", prologueDictionary);

			// Produces one JSON object such as
			// {"BLOCKPEDIADATA":{"a":1},"HAMMERPEDIADATA":{},"PROLOGUEDATA":{}}, the shape
			// LoadServerSaveToLocalSave reads back.
			var saveDataRaw = PlayFabSimpleJson.SerializeObject (saveDataToUpload);

			if (PlayFabClientAPI.IsClientLoggedIn ()) {
				// Success is ignored, and any failure sets accountOnline to false. Later uploads
				// are then skipped until a login or player data fetch sets it again.
				PlayFabClientAPI.UpdateUserData (new UpdateUserDataRequest {
					Data = new Dictionary<string, string> {
						{ "SAVEDATA", saveDataRaw }
					}
				}, null, error => {
					PlayFabData.SERVERDATA.accountOnline = false;
				});
			}


		}

	}

	//Refreshes local save with data from server
	public static void LoadServerSaveToLocalSave(string stringSaveData) {
		// Replaces rather than merges: each of the three list pairs is cleared before being
		// refilled. A section missing from the JSON leaves its pair empty, and an empty string
		// skips parsing and empties all three. Keys and values are added together, so index i
		// stays paired.
		Dictionary<string, Dictionary<string, int>> serverSaveDictionary = new Dictionary<string, Dictionary<string, int>>();

		if(stringSaveData != string.Empty)
			serverSaveDictionary = PlayFabSimpleJson.DeserializeObject<Dictionary<string, Dictionary<string, int>>> (stringSaveData);

		SaveManager.SAVEDATA.BLOCKPEDIADATAKEY.Clear();
		SaveManager.SAVEDATA.BLOCKPEDIAVALUE.Clear();

		if (serverSaveDictionary.ContainsKey ("BLOCKPEDIADATA")) {

			foreach (KeyValuePair<string,int> kvp in serverSaveDictionary ["BLOCKPEDIADATA"]) {
				SaveManager.SAVEDATA.BLOCKPEDIADATAKEY.Add (kvp.Key);
				SaveManager.SAVEDATA.BLOCKPEDIAVALUE.Add (kvp.Value);
			}
		}

		SaveManager.SAVEDATA.HAMMERPEDIADATAKEY.Clear();
		SaveManager.SAVEDATA.HAMMERPEDIAVALUE.Clear();

		if (serverSaveDictionary.ContainsKey ("HAMMERPEDIADATA")) {

			foreach (KeyValuePair<string,int> kvp in serverSaveDictionary ["HAMMERPEDIADATA"]) {
				SaveManager.SAVEDATA.HAMMERPEDIADATAKEY.Add (kvp.Key);
				SaveManager.SAVEDATA.HAMMERPEDIAVALUE.Add (kvp.Value);
			}

		}

		SaveManager.SAVEDATA.PROLOGUEDATAKEY.Clear();
		SaveManager.SAVEDATA.PROLOGUEDATAVALUE.Clear();

		if (serverSaveDictionary.ContainsKey ("PROLOGUEDATA")) {

			foreach (KeyValuePair<string,int> kvp in serverSaveDictionary ["PROLOGUEDATA"]) {
				SaveManager.SAVEDATA.PROLOGUEDATAKEY.Add (kvp.Key);
				SaveManager.SAVEDATA.PROLOGUEDATAVALUE.Add (kvp.Value);
			}

		}

	}

	/// <summary>
	/// Checks run in order: non-empty, at least four characters, then cost. The first rename is
	/// free while nameChanged is false; later ones need 1000 premium coins, so 1200 coins with
	/// nameChanged true passes and 900 fails. Only emptiness and length are checked here, and
	/// anything else the service rejects arrives in ChangeDisplayNameFailed.
	/// </summary>
	public void ChangePlayerName() {

		if (changeNameInput.text != string.Empty) {
			if (changeNameInput.text.Length >= 4) {
				if (PlayFabData.SERVERDATA.premiumCoins >= 1000 || !PlayFabData.SERVERDATA.nameChanged) {

					var request = new UpdateUserTitleDisplayNameRequest {
						DisplayName = changeNameInput.text
					};
					PlayFabClientAPI.UpdateUserTitleDisplayName (request, ChangeDisplayNameSuccess, ChangeDisplayNameFailed);
					// Stays disabled until a callback runs: failure re-enables it directly,
					// success through ResetChangeNameUI.
					changeNameButton.interactable = false;

				} else {
					changeNameMessage.text = "Insufficient Premium Coins to change Name.";
				}
			} else {
				changeNameMessage.text = "Specified Player Name is less than 4 chars.";
			}
		} else {
			changeNameMessage.text = "Specified Player Name is less than 4 chars.";
		}
	}
	private void ChangeDisplayNameSuccess(UpdateUserTitleDisplayNameResult result) {
			// Both name labels and the shared name take the DisplayName returned by the server.
			accountPanelOnlineMode.transform.Find ("PlayerName").GetComponent<Text>().text = result.DisplayName;
			accountDetailsPlayerName.text = result.DisplayName;
			PlayFabData.SERVERDATA.playerName = result.DisplayName;

			changeNamePanel.SetActive (false);
			ResetChangeNameUI();

		// The deduction script is sent after every successful rename, free or not, and has no
		// callbacks, so the local balance below is adjusted by the client rather than read back.
		PlayFabClientAPI.ExecuteCloudScript (new ExecuteCloudScriptRequest {
			FunctionName = "DeductPremiumCoinsChangeName", GeneratePlayStreamEvent = true
		}, null, null);


			// The first rename only sets nameChanged and swaps the price labels. Later ones
			// subtract 1000 locally, so 1500 becomes 500, matching the check in ChangePlayerName.
			if (!PlayFabData.SERVERDATA.nameChanged) {
				PlayFabData.SERVERDATA.nameChanged = true;

				changeNameFreeLabel.SetActive (false);
				changeName100CoinsLabel.SetActive (true);
			} else {
				PlayFabData.SERVERDATA.premiumCoins = PlayFabData.SERVERDATA.premiumCoins - 1000;
				premiumCoinsLabel.text = PlayFabData.SERVERDATA.premiumCoins.ToString ();
			}
	}
	/// <summary>
	/// NameNotAvailable gets a readable message and other codes show the enum name; either way the
	/// button is re-enabled so the player can retry.
	/// </summary>
	private void ChangeDisplayNameFailed(PlayFabError error) {
		if (error.Error == PlayFabErrorCode.NameNotAvailable) {
			changeNameMessage.text = "Player Name already taken.";
		} else {
			changeNameMessage.text = "Error Code: " + error.Error;
		}
		changeNameButton.interactable = true;
	}

	public void LinkFacebookAccount() {
		// Does nothing until the Facebook SDK is initialized. The link button stays disabled until
		// OnFacebookLoggedIn or a link callback re-enables or hides it.
		if (FB.IsInitialized) {
			FB.LogInWithReadPermissions( callback: OnFacebookLoggedIn);
			linkFacebookButton.GetComponent<Button> ().interactable = false;
		}
	}

	private void OnFacebookLoggedIn(IResult result)
	{
		// An empty Error counts as success, and the token from the login just completed is sent to
		// PlayFab to link it to the current account.
		if (string.IsNullOrEmpty (result.Error)) {

			var request = new LinkFacebookAccountRequest {
					AccessToken = AccessToken.CurrentAccessToken.TokenString
				};
				PlayFabClientAPI.LinkFacebookAccount (request, OnSuccessfulFacebookLink, OnFailedFacebookLink);

		} else {
			linkFacebookButton.GetComponent<Button> ().interactable = true;
			errorDescription.text = "Facebook Login : " + result.Error;
			errorDialog.SetActive (true);
		}
	}
	private void OnSuccessfulFacebookLink(LinkFacebookAccountResult result) {

		// The 500 coin reward is added locally only inside the cloud script's success callback.
		// The switch to the connected UI below runs at once, without waiting for it.
		PlayFabClientAPI.ExecuteCloudScript (new ExecuteCloudScriptRequest {
			FunctionName = "RewardPremiumCoinsForFBLink", GeneratePlayStreamEvent = true
		}, rewardResult => {
			PlayFabData.SERVERDATA.premiumCoins = PlayFabData.SERVERDATA.premiumCoins + 500;
			premiumCoinsLabel.text = PlayFabData.SERVERDATA.premiumCoins.ToString ();
		}, null);



			linkFacebookButton.SetActive (false);
			reward500Label.SetActive (false);
			facebookConnectedLabel.SetActive (true);

			// The token is kept in PlayerPrefs under FBACCESSTOKEN. The token's user ID becomes
			// facebookID for picture lookups and for the connected-state checks in
			// ShowAccountPanelOnlineMode.
			PlayerPrefs.SetString ("FBACCESSTOKEN", AccessToken.CurrentAccessToken.TokenString);
			PlayFabData.SERVERDATA.facebookID = AccessToken.CurrentAccessToken.UserId;

			// GetFacebookProfileImage writes avatarURL in its callback, and FetchProfilePic polls
			// until that field is non-empty. If avatarURL already held an earlier URL, the
			// coroutine loads that one at once.
			GetFacebookProfileImage();
			StartCoroutine (FetchProfilePic ());

	}
	private void OnFailedFacebookLink(PlayFabError error) {
		linkFacebookButton.GetComponent<Button> ().interactable = true;
		// LinkedAccountAlreadyClaimed means this Facebook account belongs to another PlayFab
		// account; PlayfabLoginFacebookRecoverAccount logs in as that account instead.
		if(error.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed) {
				reLinkFacebookDialog.SetActive (true);
			} else {
				errorDescription.text = "Error Code : " + error.Error + "\n" + error.GenerateErrorReport();
				errorDialog.SetActive (true);
			}
	}
	public void PlayfabLoginFacebookRecoverAccount() {

			// Logs in as the PlayFab account owning the current Facebook token. The proceed button
			// and reload icon show the request as pending until a callback resets them or the
			// scene reloads.
			var request = new LoginWithFacebookRequest { AccessToken = AccessToken.CurrentAccessToken.TokenString, TitleId = "YOUR_TITLE_ID" };
			PlayFabClientAPI.LoginWithFacebook(request, OnFacebookLoginRecoverSuccess, OnFacebookLoginRecoverFailed);
			proceedLinkButton.interactable = false;
			reLinkFacebookReloadIcon.SetActive (true);

	}
	private void OnFacebookLoginRecoverSuccess(LoginResult result) {
		// ForceLink asks PlayFab to link this device ID to the Facebook-owned account even if
		// another account holds it, so later device logins can reach this account.
		LinkAndroidDeviceIDRequest linkRequest = new LinkAndroidDeviceIDRequest {
			AndroidDevice = SystemInfo.deviceModel,
			AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
			ForceLink = true
		};

		PlayFabClientAPI.LinkAndroidDeviceID(linkRequest, linkResult =>
		{

			LoadLevelManager llmInstance = GameObject.Find ("GameMenuManager").GetComponent<LoadLevelManager> ();
			// Reloads the menu with gameInitialLoading set, the same path GetPlayerAllGameDetails
			// takes when there is no session.
			llmInstance.gameInitialLoading = true;
			llmInstance.LoadLevel ("GameMenuScene");

		},
			linkError =>
			{

				proceedLinkButton.interactable = true;
				reLinkFacebookReloadIcon.SetActive (false);
				errorDescription.text = "Error Code : " + linkError.Error + "\n" + linkError.GenerateErrorReport();
				errorDialog.SetActive (true);

			});
	}
	private void OnFacebookLoginRecoverFailed(PlayFabError error) {
		proceedLinkButton.interactable = true;
		reLinkFacebookReloadIcon.SetActive (false);
		errorDescription.text = "Error Code : " + error.Error + "\n"  + error.GenerateErrorReport();
		errorDialog.SetActive (true);
	}

	// Updates the Leaderboard with player Game Score
	public static void PostStatisticScore(string statName, int score) {

		// Sends one statistic value with no callbacks, so both the result and any error are
		// dropped.
		var request = new UpdatePlayerStatisticsRequest {
			Statistics = new List<StatisticUpdate> {
				new StatisticUpdate {
					StatisticName = statName,
					Value = score
				}
			}
		};
		PlayFabClientAPI.UpdatePlayerStatistics (request, null, null);
	}

	// Get Ranking Leader Board Data
	public void GetLeaderboardResults(string leaderboardName) {

		// Asks for the top 10 entries from position 0, each profile carrying an avatar URL and
		// display name. The loading panel and isRankingLoading are set after the request is sent
		// and cleared in the callbacks.
		var request = new GetLeaderboardRequest {
			MaxResultsCount = 10,
			StatisticName = leaderboardName,
			StartPosition = 0,
			ProfileConstraints = new PlayerProfileViewConstraints() {
				ShowAvatarUrl = true,
				ShowDisplayName = true
			}
		};
		PlayFabClientAPI.GetLeaderboard (request, LeaderBoardRequestSuccess, LeaderBoardRequestFailed);
		loadingRankingPanel.SetActive (true);
		currentFetchedLeaderboard = leaderboardName;
		isRankingLoading = true;
	}

	// Displays Ranking Leader Board Data
	private void LeaderBoardRequestSuccess(GetLeaderboardResult result) {
		// Set when a top-10 row matches the player's name; it decides whether a second request
		// fetches the player's own rank.
		bool currentPlayerFromLeaderboard = false;

		loadingRankingPanel.SetActive (false);

		//Destroy Previous Set
		foreach (Transform t in rankingsContentPanel.transform) {
			// Unity defers Destroy to the end of the frame, so the old rows still exist while the
			// new ones are created in this call.
			Destroy (t.gameObject);
		}

		// Rows are placed 110 units apart starting at -50: row 0 sits at -50, row 1 at -160 and
		// row 9 at -1040.
		int offset = -50;
		for (int i = 0; i < result.Leaderboard.Count; i++) {
			GameObject rankingPanel = Instantiate (rankingsItemPanel, rankingsContentPanel.transform);

			rankingPanel.name = "RankingItemPanel" + i;

			rankingPanel.transform.Find ("PlayerName").GetComponent<Text>().text = result.Leaderboard [i].DisplayName;
			// Position is zero-based, so the top entry shows as 1.
			rankingPanel.transform.Find ("PlaceNumber").GetComponent<Text>().text = (result.Leaderboard [i].Position + 1).ToString();
			// The value is divided by -100 for display, so a StatValue of -1234 shows as 12.34
			// secs.
			rankingPanel.transform.Find ("PlayerScore").GetComponent<Text>().text = (((float)result.Leaderboard[i].StatValue) / (-100)).ToString() + " secs";

			// Matching is by display name, so another player with the same name is also
			// highlighted and counts as the current player.
			if (result.Leaderboard [i].DisplayName == PlayFabData.SERVERDATA.playerName) {

				rankingPanel.GetComponent<Image>().sprite = rankingSelfBackground;
				rankingPanel.GetComponent<Image> ().color = Color.white;
				currentPlayerFromLeaderboard = true;
			}

			if (!string.IsNullOrEmpty (result.Leaderboard[i].Profile.AvatarUrl)) {
				// The path points at the row named above, relative to rankingsContentPanel; the
				// image appears once its download finishes.
				StartCoroutine(FetchProfilePicURL(result.Leaderboard[i].Profile.AvatarUrl, "RankingItemPanel" + i + "/ProfileImage"));
			}

			// Fix position of Instantiated Panel
			rankingPanel.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0f, offset);
			offset += -110;
		}

		// Content height is 110 per row, clamped to between 400 and 2000: 10 rows give 1100, and 2
		// rows give 220, which becomes 400.
		int sizeDelta = Mathf.Clamp (result.Leaderboard.Count * 110, 400, 2000);

		rankingsContentPanel.GetComponent<RectTransform> ().sizeDelta = new Vector2 (0f, sizeDelta);
		rankingsScrollBar.GetComponent <Scrollbar> ().value = 1;

		DateTime currentDateTime = DateTime.Now.ToUniversalTime ();
		// Without a NextReset from the service, the reset time is taken as now, so the label reads
		// 0 days 0 hrs 0 mins.
		DateTime resetDateTime = result.NextReset != null ? result.NextReset.Value : DateTime.Now.ToUniversalTime ();

		TimeSpan ts = resetDateTime.Subtract (currentDateTime);
		nextResetLabel.text = "NEXT RESET : " + ts.Days + " days " + ts.Hours + " hrs " + ts.Minutes + " mins";

		// Cleared before the optional own-rank request, so isRankingLoading does not cover that
		// second call.
		isRankingLoading = false;

		//Get Player Ranking if not from Top 10 Leaderboard
		if (!currentPlayerFromLeaderboard) {

			// With MaxResultsCount 1, the around-player call returns one entry, used below as the
			// player's own row.
			var request = new GetLeaderboardAroundPlayerRequest {
				MaxResultsCount = 1,
				StatisticName = currentFetchedLeaderboard,
				ProfileConstraints = new PlayerProfileViewConstraints() {
					ShowAvatarUrl = true,
					ShowDisplayName = true
				}
			};
			PlayFabClientAPI.GetLeaderboardAroundPlayer (request, rankingResult => {

				playerOwnRankingPanel.SetActive (true);

				// A non-zero value shows the player's row, and position 0 with value 0 shows the
				// unranked label. Any other result, such as an empty list, leaves the label and
				// container as they were.
				if (rankingResult.Leaderboard.Count > 0 && rankingResult.Leaderboard[0].StatValue != 0) {

					playerUnrankedLabel.SetActive (false);
					playerOwnRankingContainer.SetActive (true);

					playerOwnRankingContainer.transform.Find ("PlayerName").GetComponent<Text>().text = rankingResult.Leaderboard [0].DisplayName;
					playerOwnRankingContainer.transform.Find ("PlaceNumber").GetComponent<Text>().text = (rankingResult.Leaderboard [0].Position + 1).ToString();
					playerOwnRankingContainer.transform.Find ("PlayerScore").GetComponent<Text>().text = (((float)rankingResult.Leaderboard[0].StatValue) / (-100)).ToString() + " secs";

					if (!string.IsNullOrEmpty (rankingResult.Leaderboard[0].Profile.AvatarUrl)) {
						string path = "GameMenuInterface/RankingsMenuUI/RankingsPanel/PlayerRankPanel/RankingContainer/ProfileImage";
						// Uses an absolute scene path with customPath true because this container
						// lies outside rankingsContentPanel; it is activated above, which
						// GameObject.Find needs in order to see it.
						StartCoroutine(FetchProfilePicURL(rankingResult.Leaderboard[0].Profile.AvatarUrl, path, true));
					}
				} else if (rankingResult.Leaderboard.Count > 0 && rankingResult.Leaderboard [0].Position == 0 && rankingResult.Leaderboard [0].StatValue == 0) {
					playerUnrankedLabel.SetActive (true);
					playerOwnRankingContainer.SetActive (false);
				}
			}, error => {
				errorDescription.text = "Error Code : " + error.Error + "\n" + error.GenerateErrorReport();
				errorDialog.SetActive (true);
			});
		} else {
			playerOwnRankingPanel.SetActive (false);
		}

	}
	private void LeaderBoardRequestFailed(PlayFabError error) {
		// Shows the report in the shared error dialog and clears isRankingLoading.
		errorDescription.text = error.GenerateErrorReport ();
		errorDialog.SetActive (true);
		isRankingLoading = false;
	}

	//Reset Change Name Section
	public void ResetChangeNameUI() {
		// Restores the hint text, clears the input and re-enables the button;
		// ChangeDisplayNameSuccess calls it after a rename.
		changeNameMessage.text = "Use only A-Z or 0-9 with min 4 chars.";
		changeNameInput.text = string.Empty;
		changeNameButton.interactable = true;
	}

	//Get Player Facebook Profile Image Url
	private static void GetFacebookProfileImage() {
		// Static, so the login callback can call it; it does nothing until the Facebook SDK is
		// initialized. With redirect=false, the Graph picture request returns JSON whose data.url
		// holds the picture link. That link becomes avatarURL and, when non-empty, is also saved
		// as the PlayFab avatar URL with no callbacks.
		if (FB.IsInitialized) {
			FB.API("/" + PlayFabData.SERVERDATA.facebookID + "/picture?redirect=false&width=100&height=100", HttpMethod.GET, delegate(IGraphResult photoResult)
				{

				if (string.IsNullOrEmpty (photoResult.Error) && !photoResult.Cancelled) {
					IDictionary<string, object> dictData = photoResult.ResultDictionary ["data"] as IDictionary<string, object>;

					string profilePicUrl = dictData ["url"] as string;
					PlayFabData.SERVERDATA.avatarURL = profilePicUrl;

					if (!string.IsNullOrEmpty (profilePicUrl)) {
						PlayFabClientAPI.UpdateAvatarUrl (new UpdateAvatarUrlRequest {
							ImageUrl = profilePicUrl
						}, null, null);
					}
				}
			});
		}
	}

	//Retrieves FB Profile Image when logging in
	public IEnumerator FetchProfilePic(){

		// Polls every half second for as long as avatarURL stays empty, for example while the
		// Graph lookup is pending or after it fails.
		while(string.IsNullOrEmpty (PlayFabData.SERVERDATA.avatarURL)) {
			yield return new WaitForSeconds (0.5f);
		}

		WWW www = new WWW (PlayFabData.SERVERDATA.avatarURL);

		yield return www;

		// The 100 by 100 rect matches the size asked of the Graph API, and the zero pivot puts the
		// sprite's origin at its bottom-left corner.
		Sprite profileImageSprite = Sprite.Create (www.texture, new Rect (0, 0, 100, 100), new Vector2 ());

		profilePanelImage.sprite = profileImageSprite;
		profileDetailsPanelImage.sprite = profileImageSprite;
		www.Dispose ();

	}

	//Retrieves other users profile images using their Image Url
	public IEnumerator FetchProfilePicURL(string url, string profilePath, bool customPath = false){

		WWW www = new WWW (url);

		yield return www;

		Image profileImage = null;

		Sprite profileImageSprite = Sprite.Create (www.texture, new Rect (0, 0, 100, 100), new Vector2 ());
		www.Dispose ();

		// With customPath false, the path is resolved under rankingsContentPanel, for example
		// RankingItemPanel3/ProfileImage; with true, the whole scene is searched by absolute path.
		if (!customPath) {
			profileImage = rankingsContentPanel.transform.Find (profilePath).GetComponent<Image> ();
		} else {
			profileImage = GameObject.Find (profilePath).GetComponent<Image> ();
		}

		if (profileImage != null) {
			profileImage.sprite = profileImageSprite;
		}

	}

	//Shows offline mode UI
	public void ShowAccountPanelOfflineMode() {
		// Swaps the panels, shows the wifi icon rather than the reload icon and plays the disable
		// animation on the coin panel.
		accountPanelOfflineMode.SetActive (true);
		accountPanelOnlineMode.SetActive (false);

		accountPanelOfflineWifiIcon.SetActive (true);
		accountPanelOfflineReloadIcon.SetActive (false);

		premiumCoinsPanel.Play ("PremiumCoinPanelDisable");
	}

	//Shows online mode UI
	public void ShowAccountPanelOnlineMode() {
		// Reads only from SERVERDATA, so it shows whatever the last login or data fetch stored.
		accountPanelOfflineMode.SetActive (false);
		accountPanelOnlineMode.SetActive (true);

		accountPanelOnlineMode.transform.Find ("PlayerName").GetComponent<Text>().text = PlayFabData.SERVERDATA.playerName;
		accountDetailsPlayerName.text = PlayFabData.SERVERDATA.playerName;
		accountDetailsPlayerID.text = PlayFabData.SERVERDATA.playerID;

		// When a Facebook ID is known, the picture load starts and the link controls switch to the
		// connected state.
		if (PlayFabData.SERVERDATA.facebookID != string.Empty) {
			StartCoroutine (FetchProfilePic ());
		}

		if (PlayFabData.SERVERDATA.facebookID != string.Empty) {
			linkFacebookButton.SetActive (false);
			reward500Label.SetActive (false);
			facebookConnectedLabel.SetActive (true);
		}

		if (PlayFabData.SERVERDATA.nameChanged) {
			changeNameFreeLabel.SetActive (false);
			changeName100CoinsLabel.SetActive (true);
		}

		premiumCoinsLabel.text = PlayFabData.SERVERDATA.premiumCoins.ToString ();

		premiumCoinsPanel.Play ("TwinkleAnimation");

		//Speedbreak_Panel: Shows challenges on levels with scores of 3 stars
		if (PlayFabData.SERVERDATA.speedBreakLevels.Count > 0) {

			// Each entry maps a challenge key to the name of a goal object found with
			// GameObject.Find. Stars are counted as StarPanel children whose image sprite is named
			// GameStarScore, and only exactly three adds a challenge panel.
			foreach (KeyValuePair<string,string> speedBreakData in PlayFabData.SERVERDATA.speedBreakLevels) {

				GameObject speedBreakGoal = GameObject.Find (speedBreakData.Value);

				int starsAchieved = 0;
				foreach (Transform star in speedBreakGoal.transform.Find("StarPanel").transform) {

					if (star.GetComponent<Image> ().sprite.name == "GameStarScore") {
						starsAchieved++;
					}

				}

				if (starsAchieved == 3) {

					// Each call adds a new panel under each qualifying goal; nothing here removes
					// panels added by earlier calls.
					GameObject speedBreakPanelInstance = Instantiate (speedBreakPanel, speedBreakGoal.transform);

					speedBreakPanelInstance.transform.Find ("RibbonPanel/SpeedBreakLabel").GetComponent<Text>().text = "Challenge " + speedBreakData.Key;
					// The foreach variable is fresh on each iteration, so each button passes its
					// own key to ShowChallengeSpeedbreakDialog.
					speedBreakPanelInstance.GetComponent<Button> ().onClick.AddListener (() => {
						GameMenuManager.INSTANCE.ShowChallengeSpeedbreakDialog (speedBreakData.Key);
					});
				}

			}

		}
	}

}
