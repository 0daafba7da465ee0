/*
 * Drives the main menu: it opens and closes sub-menus by setting animator bools or playing named
 * states, and shows a 3D model and description in the block and hammer encyclopedias. It also
 * keeps their new markers in step with saved seen flags and applies audio options stored in
 * PlayerPrefs. Music uses its own AudioSource, while sound effects use the global AudioListener
 * volume, which the music ignores. It buys speed-break challenges through PlayFab before loading a
 * level and switches speed-break leaderboards. Awake loads options and save data before choosing
 * the account panel.
 */
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;


public class GameMenuManager : MonoBehaviour {

	public static GameMenuManager INSTANCE;

	public InteractivePediaManager pediaManager;
	public Animator gameMenuAnimator;
	public Animator gameCameraAnimator;
	public Animator chapterMenuAnimator;
	public Animator levelMenuAnimator;
	public Animator blockpediaMenuAnimator;
	public Animator blockpediaDetailsAnimator;
	public Animator hammerpediaMenuAnimator;
	public Animator hammerpediaDetailsAnimator;
	public Animator creditsMenuAnimator;
	public Animator shopMenuAnimator;
	public Animator optionsMenuAnimator;
	public Animator rankingsMenuAnimator;

	public Text gameVersionText;
	public AudioSource gameMusic;

	public GameObject musicOnButton;
	public GameObject musicOffButton;
	public GameObject soundFXOnButton;
	public GameObject soundFXOffButton;
	public GameObject musicVolume;
	public GameObject soundFXVolume;
	public GameObject blockModel;
	public GameObject hammerModel;
	public GameObject blockpediaNewTag;
	public GameObject hammerpediaNewTag;
	public GameObject challengeSpeedBreakDialog;

	public GameObject[] blocksCollection;
	public GameObject[] blocksDescription;
	public GameObject[] hammerCollection;
	public GameObject[] hammerDescription;
	public GameObject[] speedBreakButtons;

	/// <summary>
	/// Zero-based index of the item open in either encyclopedia detail view, or -1 when none is
	/// open.
	/// </summary>
	public int selectedPediaIndex = -1;
	/// <summary>
	/// Leaderboard button last chosen; 0 means none, so the first pick of any button fetches
	/// results.
	/// </summary>
	public int selectedRankingButton = 0;

	void Awake() {
		INSTANCE = this;

		gameVersionText.text = "Version " + Application.version;
		LoadSavedOptionsData ();

		// Save data must be loaded before the encyclopedia handlers read SaveManager.SAVEDATA.
		SaveManager.INSTANCE.InitializeLoadData ();

		//Load the Account panel depending on the online/offline state of the account
		if (PlayFabData.SERVERDATA.accountOnline == true) {
			PLAYFABManager.INSTANCE.ShowAccountPanelOnlineMode ();
		} else {
			PLAYFABManager.INSTANCE.ShowAccountPanelOfflineMode ();
		}
	}

	public void StartGameButtonEvent() {
		// Each menu entry sets MenuSlideFlag plus a camera flag, and the matching back handler
		// clears the same pair.
		gameMenuAnimator.SetBool ("MenuSlideFlag", true);
		gameCameraAnimator.SetBool ("ChapterSelectFlag", true);
	}

	public void BlockpediaButtonEvent() {
		gameMenuAnimator.SetBool ("MenuSlideFlag", true);
		gameCameraAnimator.SetBool ("BlockpediaFlag", true);
	}

	public void BlockpediaBackButtonEvent() {
		blockpediaMenuAnimator.Play ("IdleState");

		gameMenuAnimator.SetBool ("MenuSlideFlag", false);
		gameCameraAnimator.SetBool ("BlockpediaFlag", false);
	}

	/// <summary>
	/// blockIndex is one-based: blockIndex 3 uses array entries at index 2 and the save key
	/// BlockContainer03, because PadLeft(2, '0') zero-fills single digits.
	/// </summary>
	public void BlockpediaShowDetailsEvent(int blockIndex) {

		//Load the required window depending on the taked blockIndex
		gameMenuAnimator.gameObject.GetComponent<CanvasGroup> ().alpha = 0f;
		// Making the menu CanvasGroup invisible and non-blocking leaves it unable to catch taps
		// while the details show.
		gameMenuAnimator.gameObject.GetComponent<CanvasGroup> ().blocksRaycasts = false;

		// Copies the shared mesh and material from the first MeshFilter and MeshRenderer found in
		// the collection entry onto the single preview model.
		blockModel.GetComponent<MeshFilter> ().mesh = blocksCollection [blockIndex - 1].GetComponentInChildren<MeshFilter> ().sharedMesh;
		blockModel.GetComponent<MeshRenderer> ().material = blocksCollection [blockIndex - 1].GetComponentInChildren<MeshRenderer> ().sharedMaterial;
		// Entries on the Specular layer keep that layer on the preview; every other entry puts the
		// preview on 3DModelsUI.
		if (blocksCollection [blockIndex - 1].layer == LayerMask.NameToLayer ("Specular")) {
			blockModel.gameObject.layer = blocksCollection [blockIndex - 1].layer;
		} else {
			blockModel.gameObject.layer = LayerMask.NameToLayer("3DModelsUI");
		}

		// All descriptions are hidden first so that only the chosen one stays active.
		foreach (GameObject blockDescription in blocksDescription) {
			blockDescription.SetActive (false);
		}

		blocksDescription [blockIndex - 1].SetActive (true);

		//Close menu panel
		blockpediaMenuAnimator.Play ("IdleState");

		//Load the detailsWindow
		blockpediaDetailsAnimator.gameObject.SetActive (true);

		selectedPediaIndex = blockIndex - 1;

		//Update savegame data
		if (SaveManager.SAVEDATA.BLOCKPEDIADATAKEY.Count > 0) {
			// The key and value lists are parallel: the key's position gives the seen flag, which
			// is set to 1. An absent key leaves the save data and tags untouched.
			int blockElementIndex = SaveManager.SAVEDATA.BLOCKPEDIADATAKEY.IndexOf ("BlockContainer" + blockIndex.ToString().PadLeft (2, '0'));
			if (blockElementIndex != -1) {
				SaveManager.SAVEDATA.BLOCKPEDIAVALUE [blockElementIndex] = 1;
				// The scene path must match the hierarchy exactly; otherwise Find returns null and
				// only the menu-level tag gets refreshed.
				GameObject newTag = GameObject.Find ("BlockpediaPanel/BlockpediaScrollView/Viewport/Content/BlockContainer" + blockIndex.ToString ().PadLeft (2, '0') + "/NewTag");
				if (newTag != null) {
					newTag.SetActive (false);
				}

				UpdateMenuNewTags ();
			}
		}
	}

	public void BlockpediaDetailsBackButtonEvent() {
		//Open blockpediaPanel
		gameMenuAnimator.gameObject.GetComponent<CanvasGroup> ().alpha = 1f ;
		gameMenuAnimator.gameObject.GetComponent<CanvasGroup> ().blocksRaycasts = true;

		blockpediaMenuAnimator.Play ("BlockpediaFadeInAnimation");
		blockpediaDetailsAnimator.gameObject.SetActive (false);

		selectedPediaIndex = -1;
		// Besides restoring the menu, this turns off pediaManager control and hides every child of
		// the preview model's parent tagged ExplodeBlocks.
		pediaManager.enableControl = false;

		foreach(Transform explodedParts in blockModel.transform.parent) {
			if (explodedParts.tag == "ExplodeBlocks")
				explodedParts.gameObject.SetActive (false);
		}
	}

	public void HammerpediaButtonEvent() {
		gameMenuAnimator.SetBool ("MenuSlideFlag", true);
		gameCameraAnimator.SetBool ("HammerpediaFlag", true);
	}

	public void HammerpediaBackButtonEvent() {
		hammerpediaMenuAnimator.Play ("IdleState");

		gameMenuAnimator.SetBool ("MenuSlideFlag", false);
		gameCameraAnimator.SetBool ("HammerpediaFlag", false);
	}
	public void HammerpediaShowDetailsEvent(int hammerIndex) {

		//Load the required window depending on the taked hammerIndex
		gameMenuAnimator.gameObject.GetComponent<CanvasGroup> ().alpha = 0f;
		gameMenuAnimator.gameObject.GetComponent<CanvasGroup> ().blocksRaycasts = false;

		hammerModel.GetComponent<MeshFilter> ().mesh = hammerCollection [hammerIndex - 1].GetComponentInChildren<MeshFilter> ().sharedMesh;
		hammerModel.GetComponent<MeshRenderer> ().material = hammerCollection [hammerIndex - 1].GetComponentInChildren<MeshRenderer> ().sharedMaterial;

		foreach (GameObject hammerDesc in hammerDescription) {
			hammerDesc.SetActive (false);
		}

		hammerDescription [hammerIndex - 1].SetActive (true);

		//Close menu panel
		hammerpediaMenuAnimator.Play ("IdleState");

		//Load the detailsWindow
		hammerpediaDetailsAnimator.gameObject.SetActive (true);

		selectedPediaIndex = hammerIndex - 1;

		//Update savegame data
		if (SaveManager.SAVEDATA.HAMMERPEDIADATAKEY.Count > 0) {
			// Same seen-flag update as for blocks, using HammerContainer keys and the hammer scene
			// path.
			int hammerElementIndex = SaveManager.SAVEDATA.HAMMERPEDIADATAKEY.IndexOf ("HammerContainer" + hammerIndex.ToString().PadLeft (2, '0'));
			if (hammerElementIndex != -1) {
				SaveManager.SAVEDATA.HAMMERPEDIAVALUE [hammerElementIndex] = 1;
				GameObject newTag = GameObject.Find ("HammerpediaPanel/HammerpediaScrollView/Viewport/Content/HammerContainer" + hammerIndex.ToString ().PadLeft (2, '0') + "/NewTag");
				if (newTag != null) {
					newTag.SetActive (false);
				}

				UpdateMenuNewTags ();
			}
		}
	}

	public void HammerpediaDetailsBackButtonEvent() {
		//Open hammerpediaPanel
		gameMenuAnimator.gameObject.GetComponent<CanvasGroup> ().alpha = 1f ;
		gameMenuAnimator.gameObject.GetComponent<CanvasGroup> ().blocksRaycasts = true;

		hammerpediaMenuAnimator.Play ("HammerpediaFadeInAnimation");
		hammerpediaDetailsAnimator.gameObject.SetActive (false);

		selectedPediaIndex = -1;
	}

	public void PrologueChapterSelectButtonEvent() {
		chapterMenuAnimator.gameObject.SetActive (false);

		//Load only prologue stages
		levelMenuAnimator.transform.Find ("PrologueSelectPanel").gameObject.SetActive (true);
		// Layer -1 with normalized time 0 restarts the fade-in from its first frame, even if that
		// state is already playing.
		levelMenuAnimator.Play ("LevelSelectFadeInAnimation", -1, 0f);
	}

	public void ChapterSelectBackButtonEvent() {
		chapterMenuAnimator.gameObject.SetActive (false);
		gameMenuAnimator.SetBool ("MenuSlideFlag", false);
		gameCameraAnimator.SetBool ("ChapterSelectFlag", false);
	}

	public void LevelSelectBackButtonEvent() {

		// Every child panel of the level menu is switched off, so whichever stage list was opened
		// closes.
		foreach (Transform stagePanels in levelMenuAnimator.transform) {
			stagePanels.gameObject.SetActive (false);
		}

		chapterMenuAnimator.gameObject.SetActive (true);
		chapterMenuAnimator.Play ("ChapterSelectFadeInAnimation");
	}

	public void CreditsButtonEvent() {
		gameMenuAnimator.SetBool ("MenuSlideFlag", true);
		creditsMenuAnimator.gameObject.SetActive (true);
	}

	public void CreditsBackButtonEvent() {
		creditsMenuAnimator.Play ("CloseAnimation");
		gameMenuAnimator.SetBool ("MenuSlideFlag", false);
	}

	public void RankingsButtonEvent() {
		gameMenuAnimator.SetBool ("MenuSlideFlag", true);
		rankingsMenuAnimator.gameObject.SetActive (true);
	}

	public void RankingsBackButtonEvent() {
		rankingsMenuAnimator.Play ("CloseAnimation");
		gameMenuAnimator.SetBool ("MenuSlideFlag", false);
		// Resetting to 0 makes the next visit fetch a leaderboard even for the same button.
		selectedRankingButton = 0;
	}

	public void ShopButtonEvent() {
		gameMenuAnimator.SetBool ("MenuSlideFlag", true);
		shopMenuAnimator.gameObject.SetActive (true);

		//Initialize the Shop Panel values if not initialized on entering
		GameObject.Find("PLAYFABManager").GetComponent<ShopPurchaseManager> ().InitializeShopPrices ();
		// Both calls look up the object named PLAYFABManager by name on every shop visit, so
		// renaming it in the scene breaks shop setup.
		GameObject.Find("PLAYFABManager").GetComponent<ShopPurchaseManager>().InitializeShopBoosterPanels();
	}

	public void ShopBackButtonEvent() {
		shopMenuAnimator.Play ("CloseAnimation");
		gameMenuAnimator.SetBool ("MenuSlideFlag", false);
	}


	public void OptionsButtonEvent() {
		gameMenuAnimator.SetBool ("MenuSlideFlag", true);
		optionsMenuAnimator.gameObject.SetActive (true);
	}

	public void OptionsBackButtonEvent() {
		optionsMenuAnimator.Play ("CloseAnimation");
		gameMenuAnimator.SetBool ("MenuSlideFlag", false);
	}

	public void OptionsMusicSwitch(bool switchValue) {
		// Muting the AudioSource leaves its volume intact, so turning music back on restores the
		// saved level.
		gameMusic.mute = !switchValue;
		PlayerPrefs.SetInt ("Options_Music", switchValue == true ? 1 : 0 );
	}

	public void OptionsSoundFXSwitch(bool switchValue) {
		if (switchValue == true) {
			// Turning effects on restores the saved effects volume rather than full volume, since
			// AudioListener.volume doubles as the effects level.
			AudioListener.volume = PlayerPrefs.GetFloat ("Options_SoundFXVolume", 1f);
		} else {
			AudioListener.volume = 0f;
		}
		PlayerPrefs.SetInt ("Options_SoundFX", switchValue == true ? 1 : 0 );
	}

	public void OptionsMusicVolumeChange() {
		float setVolume = musicVolume.GetComponent<Slider> ().value;
		gameMusic.volume = setVolume;
		PlayerPrefs.SetFloat ("Options_MusicVolume", setVolume);
	}

	public void OptionsSoundFXVolumeChange() {
		float setVolume = soundFXVolume.GetComponent<Slider> ().value;

		// While effects are off, the slider only saves its value, so AudioListener stays at 0
		// until the switch is turned on.
		if (PlayerPrefs.GetInt ("Options_SoundFX", 1) == 1) {
			AudioListener.volume = setVolume;
		}
		PlayerPrefs.SetFloat ("Options_SoundFXVolume", setVolume);
	}

	public void ShowChallengeSpeedbreakDialog(string speedBreakKey) {
		// Maps the given key to the level to load; both dialog buttons load this same level.
		string levelString = PlayFabData.SERVERDATA.speedBreakLevels [speedBreakKey];

		challengeSpeedBreakDialog.SetActive (true); 

		//Normal game button event
		GameObject normalGameButton = challengeSpeedBreakDialog.transform.Find ("DialogBackground/NormalGameButton").gameObject;
		// Clearing listeners first keeps repeated openings from stacking several loads or
		// purchases on one click.
		normalGameButton.GetComponent<Button> ().onClick.RemoveAllListeners ();
		normalGameButton.GetComponent<Button>().onClick.AddListener(delegate {
			this.GetComponent<LoadLevelManager>().LoadLevel(levelString);
		});

		//Bring it on button event
		GameObject bringItButton = challengeSpeedBreakDialog.transform.Find ("DialogBackground/BringItOnButton").gameObject;
		bringItButton.GetComponent<Button> ().onClick.RemoveAllListeners ();
		bringItButton.GetComponent<Button> ().onClick.AddListener (delegate {
			// The button is disabled while the purchase runs so a second tap cannot start another;
			// only the failure path turns it back on.
			bringItButton.GetComponent<Button> ().interactable = false;

			PurchaseItemRequest request = new PurchaseItemRequest ();
			request.ItemId = "SpeedBreakChallenge";
			request.VirtualCurrency = "PC";
			request.Price = 100;
			PlayFabClientAPI.PurchaseItem (request, purchaseResult => {
				// The first purchased item's instance ID goes to a cloud script that consumes the
				// ticket. No callbacks are given, so its result is not checked and the level loads
				// without waiting.
				string itemInstanceID = purchaseResult.Items[0].ItemInstanceId;

				var cloudRequest = new ExecuteCloudScriptRequest
				{
					FunctionName = "ConsumeSpeedBreakChallengeTicket",
					FunctionParameter = itemInstanceID,
					GeneratePlayStreamEvent = true
				};
				PlayFabClientAPI.ExecuteCloudScript(cloudRequest, null, null);

				// Mirrors the 100-coin price in the locally cached balance, then stores the key
				// with spaces removed, so "A B" becomes "AB".
				PlayFabData.SERVERDATA.premiumCoins -= 100;
				LevelManager.speedBreakLevel = true;
				PlayFabData.SERVERDATA.selectedSpeedBreakLevel = speedBreakKey.Replace(" ", string.Empty);
				this.GetComponent<LoadLevelManager>().LoadLevel(levelString);
			}, purchaseError => {
				// Only insufficient funds shows a message; any other error just re-enables the
				// button.
				if (purchaseError.Error == PlayFabErrorCode.InsufficientFunds) {
					PLAYFABManager.INSTANCE.errorDescription.text = "Insufficient Premium Coins to Buy a SpeedBreak Challenge.";
					PLAYFABManager.INSTANCE.errorDialog.SetActive (true);
				}
				bringItButton.GetComponent<Button> ().interactable = true;
			});
		});
	}

	public void SpeedRunButtonEvent(int buttonNumber) {
		// Clicks are ignored while a leaderboard request is loading.
		if (!PLAYFABManager.INSTANCE.isRankingLoading) {
			foreach (var button in speedBreakButtons) {
				// A button counts as chosen when its name contains the number: it widens to 250,
				// shifts to x 150 and turns white. The rest shrink to 200 at x 140 in grey.
				if (button.name.Contains (buttonNumber.ToString ())) {
					button.GetComponent<RectTransform> ().sizeDelta = new Vector2 (250, 80);
					Vector2 anchoredPos = button.GetComponent<RectTransform> ().anchoredPosition;
					button.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (150, anchoredPos.y);
					button.GetComponent<Image> ().color = Color.white;
				} else {
					button.GetComponent<RectTransform> ().sizeDelta = new Vector2 (200, 80);
					Vector2 anchoredPos = button.GetComponent<RectTransform> ().anchoredPosition;
					button.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (140, anchoredPos.y);
					button.GetComponent<Image> ().color = new Color32 (128, 128, 128, 255);
				}
			}

			// A fetch happens only when the button changes, and only numbers 1 to 3 map to a
			// leaderboard; other numbers still become the selection.
			if (buttonNumber != selectedRankingButton) {
				switch (buttonNumber) {
				case 1:
					PLAYFABManager.INSTANCE.GetLeaderboardResults ("SpeedBreak1");
					break;
				case 2:
					PLAYFABManager.INSTANCE.GetLeaderboardResults ("SpeedBreak2");
					break;
				case 3:
					PLAYFABManager.INSTANCE.GetLeaderboardResults ("SpeedBreak3");
					break;
				}
			}

			selectedRankingButton = buttonNumber;
		}
	}

	public void RateMyGameButtonEvent() {
		Application.OpenURL ("market://details?id=com.examplestudio.HammerBlocks");
	}

	/// <summary>
	/// Each encyclopedia shows its menu tag when any seen flag is 0, and an empty key list leaves
	/// the tag as it was. The loop reads the value list by key index, so it must be at least as
	/// long as the key list.
	/// </summary>
	public void UpdateMenuNewTags() {
		//Blockpedia NewTag
		if (SaveManager.SAVEDATA.BLOCKPEDIADATAKEY.Count > 0) {
			bool markFlag = false;
			for (int i = 0; i < SaveManager.SAVEDATA.BLOCKPEDIADATAKEY.Count; i++) {
				if (SaveManager.SAVEDATA.BLOCKPEDIAVALUE [i] == 0) {
					markFlag = true;
				}
			}

			if (markFlag == true) {
				blockpediaNewTag.SetActive (true);
			} else {
				blockpediaNewTag.SetActive (false);
			}
		}

		//Hammerpedia NewTag
		if (SaveManager.SAVEDATA.HAMMERPEDIADATAKEY.Count > 0) {
			bool markFlag = false;
			for (int i = 0; i < SaveManager.SAVEDATA.HAMMERPEDIADATAKEY.Count; i++) {
				if (SaveManager.SAVEDATA.HAMMERPEDIAVALUE [i] == 0) {
					markFlag = true;
				}
			}

			if (markFlag == true) {
				hammerpediaNewTag.SetActive (true);
			} else {
				hammerpediaNewTag.SetActive (false);
			}
		}

	}

	public void LoadSavedOptionsData() {
		//Music and SoundFX setup
		gameMusic.ignoreListenerVolume = true;

		// Missing keys default to on and full volume, so a first launch has music and effects
		// enabled.
		int musicState = PlayerPrefs.GetInt ("Options_Music", 1);
		int soundFXState = PlayerPrefs.GetInt ("Options_SoundFX", 1);
		float musicVolumeState = PlayerPrefs.GetFloat ("Options_MusicVolume", 1f);
		float soundFXVolumeState = PlayerPrefs.GetFloat ("Options_SoundFXVolume", 1f);

		if (musicState == 1) {
			musicOnButton.SetActive (true);
			musicOffButton.SetActive (false);
			gameMusic.mute = false;
		} else {
			musicOnButton.SetActive (false);
			musicOffButton.SetActive (true);
			gameMusic.mute = true;
		}

		if (soundFXState == 1) {
			soundFXOnButton.SetActive (true);
			soundFXOffButton.SetActive (false);
			AudioListener.volume = PlayerPrefs.GetFloat ("Options_SoundFXVolume", 1f);
		} else {
			soundFXOnButton.SetActive (false);
			soundFXOffButton.SetActive (true);
			AudioListener.volume = 0f;
		}

		musicVolume.GetComponent<Slider> ().value = musicVolumeState;
		gameMusic.volume = musicVolumeState;
		// The effects slider is set here only for display; AudioListener was already set from
		// PlayerPrefs above.
		soundFXVolume.GetComponent<Slider>().value = soundFXVolumeState;
	}

}
