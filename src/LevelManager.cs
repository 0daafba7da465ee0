/*
 * Runs one level's scoring, its end and its save. Awake counts objects tagged Blocks under
 * BlocksContainer and sets the maximum score to 20 per block. Each UpdateStarScoreBoard call adds
 * one point, grows the score bar and lights stars at one third, two thirds and the full total.
 * HammerManager raises GAMEOVER and GAMEOVERFLAG when the hammers run out. Update then waits for
 * the mini-star container to empty and 1.5 seconds more, after which GameOver plays the results.
 * Speed-break levels instead run a timer and report SUCCESS or FAILED in a static field.
 * QuitAndSaveGame stores unlocks and the best star count, then loads the menu scene.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class LevelManager : MonoBehaviour {
    /// <summary>
    /// A static field, so it keeps its value across scene loads; Awake reads it to set up the level
    /// and QuitAndSaveGame resets it to false.
    /// </summary>
    public static bool speedBreakLevel = false;
    /// <summary>
    /// Set to SUCCESS or FAILED once a speed-break game ends, and cleared on quit.
    /// </summary>
    public static string speedBreakStatus = string.Empty;
    public static LevelManager INSTANCE;
    public List<GameObject> hammerLevelList;
    public RectTransform scoreBar;
    public GameObject starScoreLeft;
    public GameObject starScoreMiddle;
    public GameObject starScoreRight;
    public GameObject starScoreLeftEffect;
    public GameObject starScoreRightEffect;
    public GameObject starScoreMiddleEffect;
    public GameObject starScoreLeftRayEffect;
    public GameObject starScoreMiddleRayEffect;
    public GameObject starScoreRightRayEffect;
    public GameObject miniStarEffectContainer;
    public GameObject soundButton;
    public GameObject resultsRetryButton;
    public GameObject pauseRetryButton;
    public GameObject perfectRibbon;
    public GameObject speedBreakPanel;
    public GameObject speedBreakSuccessLabel;
    public GameObject speedBreakFailedLabel;
    public Sprite soundEnabledSprite;
    public Sprite soundDisabledSprite;
    public Text hammerQuantity;
    public Text blocksQuantity;
    public Text resultsRetryLabel;
    public Text pauseRetryLabel;
    public Text speedBreakTimerLabel;
    public AudioClip starScoreSoundEffect;
    public AudioClip levelCompleteSoundEffect;
    public string chapterDataKey;
    public string levelDataKey;
    public string newBlockDataKey = "NONE";
    public string newHammerDataKey = "NONE";
    public bool useLowMeshExplosions;
    /// <summary>
    /// Maximum score, 20 per block; 12 blocks give 240.
    /// </summary>
    private int onGameTotalStars;
    /// <summary>
    /// Number of UpdateStarScoreBoard calls so far.
    /// </summary>
    private int currentStarCount;
    /// <summary>
    /// Stars earned, from 0 to 3; this is the value saved and returned by GetFinalStarScore.
    /// </summary>
    private int totalValidStars;
    private float gameOverDelayCounter;
    private float speedBreakTimer;
    private bool startSpeedBreakTimer;
    private bool speedBreakResultsTrigger;
    public bool GAMEPAUSED {
        get;
        set;
    }
    public bool GAMEOVER {
        get;
        set;
    }
    /// <summary>
    /// Raised together with GAMEOVER and cleared by GameOver, so the result sequence starts only
    /// once.
    /// </summary>
    public bool GAMEOVERFLAG {
        get;
        set;
    }
    private void Awake() {
        INSTANCE = this;
        GAMEOVER = false;
        GAMEOVERFLAG = false;
        GAMEPAUSED = false;
        var numBlocks = 0;
        var blocksContainer = GameObject.Find("BlocksContainer");
        // Tagged objects are counted at any depth, the container itself included. Inactive ones
        // are skipped, because GetComponentsInChildren is called without includeInactive.
        foreach (Transform t in blocksContainer.GetComponentsInChildren<Transform>()) {
            if (t.tag == "Blocks") {
                ++numBlocks;
            }
        }
        onGameTotalStars = numBlocks * 20;
        hammerQuantity.text = hammerLevelList.Count.ToString();
        // Dividing the total back by 20 gives the block count.
        blocksQuantity.text = (onGameTotalStars / 20).ToString();
        // With retries left, the counter is shown on both retry buttons. With none left, or with
        // no save loaded, both buttons switch to the watch indicator.
        if (SaveManager.SAVEDATA != null && SaveManager.SAVEDATA.RETRYCOUNTER > 0) {
            resultsRetryLabel.text = SaveManager.SAVEDATA.RETRYCOUNTER.ToString();
            pauseRetryLabel.text = SaveManager.SAVEDATA.RETRYCOUNTER.ToString();
        } else {
            pauseRetryButton.transform.Find("RetryIndicatorFree").gameObject.SetActive(false);
            pauseRetryButton.transform.Find("RetryIndicatorWatch").gameObject.SetActive(true);
            resultsRetryButton.transform.Find("RetryIndicatorFree").gameObject.SetActive(false);
            resultsRetryButton.transform.Find("RetryIndicatorWatch").gameObject.SetActive(true);
        }
        if (newBlockDataKey != "NONE" && SaveManager.SAVEDATA != null) {
            var keys = newBlockDataKey.Split(',');
            // The new-block popup is hidden only when every key, split on commas as QuitAndSaveGame
            // does, is already stored with value 1.
            if (Array.TrueForAll(keys, k => SaveManager.SAVEDATA.BLOCKPEDIADATAKEY.IndexOf(k) is var i && i != -1 && SaveManager.SAVEDATA.BLOCKPEDIAVALUE[i] == 1)) {
                GameObject.Find("GameInterfaces/NewBlockInterface").SetActive(false);
            }
        }
        // The sound preference defaults to on (1) when it has never been set.
        if (PlayerPrefs.GetInt("Options_SoundFX", 1) == 1) {
            soundButton.GetComponent<Image>().sprite = soundEnabledSprite;
        } else {
            soundButton.GetComponent<Image>().sprite = soundDisabledSprite;
        }
        // A speed-break level starts with block selection and attacking switched off and its panel
        // shown.
        if (speedBreakLevel) {
            PlayerControlManager.INSTANCE.blockSelectionEnabled = false;
            PlayerControlManager.INSTANCE.enableAttacking = false;
            speedBreakPanel.SetActive(true);
        }
    }
    private void Update() {
        // The delay counter only advances while no mini-star effects remain, so the results wait
        // for those effects to finish. Because GameOver clears GAMEOVERFLAG, this block stops
        // after that one call.
        if (!speedBreakLevel && GAMEOVERFLAG && miniStarEffectContainer.transform.childCount == 0 && !startSpeedBreakTimer) {
            if (gameOverDelayCounter >= 1.5f) {
                GameOver();
            }
            gameOverDelayCounter += Time.deltaTime;
        }
        if (!GAMEOVER && speedBreakLevel && startSpeedBreakTimer) {
            speedBreakTimer += Time.deltaTime;
            // Rounds to two decimals and splits on the dot, padding the fraction: 12.5 shows as
            // 12.<size=35>50</size> and 12 as 12.<size=35>00</size>. InvariantCulture keeps the
            // separator a dot in every locale.
            var timeParts = Math.Round(speedBreakTimer, 2).ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');
            speedBreakTimerLabel.text = timeParts[0] + ".<size=35>" + (timeParts.Length == 2 ? timeParts[1].PadRight(2, '0') : "00") + "</size>";
        } else if (speedBreakLevel && GAMEOVER && !speedBreakResultsTrigger) {
            if (hammerLevelList.Count == 0) {
                speedBreakSuccessLabel.SetActive(true);
                speedBreakStatus = "SUCCESS";
            } else if (hammerLevelList.Count > 0) {
                speedBreakFailedLabel.SetActive(true);
                speedBreakStatus = "FAILED";
            }
            BlockStatManager.INSTANCE.HideBlockStat();
            speedBreakResultsTrigger = true;
        }
    }
    /// <summary>
    /// The bar scales to 160 wide at the full score. With 240 total and 80 points the bar is 53
    /// wide and the left star lights.
    /// </summary>
    public void UpdateStarScoreBoard() {
        ++currentStarCount;
        var scoreLength = (int)(((float)currentStarCount / onGameTotalStars) * 160f);
        scoreBar.sizeDelta = new Vector2(scoreLength, 60);
        if (!scoreBar.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsTag("Pulsate")) {
            scoreBar.GetComponent<Animator>().Play("ScoreBarGlowPulsate");
        }
        // The thresholds use integer division: with 100 total the stars light at 33, 66 and
        // exactly 100. Checking activeSelf makes each star count only once.
        if (!starScoreLeft.activeSelf && currentStarCount >= onGameTotalStars / 3) {
            starScoreLeft.SetActive(true);
            starScoreLeftEffect.SetActive(true);
            ++totalValidStars;
            GetComponent<AudioSource>().PlayOneShot(starScoreSoundEffect);
        }
        if (!starScoreMiddle.activeSelf && currentStarCount >= (onGameTotalStars / 3) * 2) {
            starScoreMiddle.SetActive(true);
            starScoreMiddleEffect.SetActive(true);
            ++totalValidStars;
            GetComponent<AudioSource>().PlayOneShot(starScoreSoundEffect);
        }
        // The third star needs equality, so it lights only when the call count lands exactly on
        // the total.
        if (!starScoreRight.activeSelf && currentStarCount == onGameTotalStars) {
            starScoreRight.SetActive(true);
            starScoreRightEffect.SetActive(true);
            ++totalValidStars;
            GetComponent<AudioSource>().PlayOneShot(starScoreSoundEffect);
        }
    }
    public void GameOver() {
        GAMEOVERFLAG = false;
        GameObject.Find("OnGameInterface").GetComponent<Animator>().Play("SlideOutAnimation");
        BlockStatManager.INSTANCE.HideBlockStat();
        StartCoroutine(PerformStarResultAnimation());
        GetComponent<AudioSource>().PlayOneShot(levelCompleteSoundEffect);
    }
    /// <summary>
    /// Earned stars play left to right, half a second apart. Rays appear on the first two stars
    /// only when all three are earned. A third star also hides retry, moves quit to (0, 80) and
    /// shows the perfect ribbon. The coins panel is hidden when no ad is ready.
    /// </summary>
    private IEnumerator PerformStarResultAnimation() {
        if (starScoreLeft.activeSelf) {
            starScoreLeft.GetComponent<Animator>().Play("StarScoreLeftResultAnimation");
            starScoreLeftEffect.GetComponent<Animator>().Play("StarScoreLeftResultAnimation");
            if (totalValidStars == 3) {
                starScoreLeftRayEffect.SetActive(true);
                starScoreLeftRayEffect.GetComponent<Animator>().Play("StarScoreRayPopOut");
            }
        }
        yield return new WaitForSeconds(0.5f);
        if (starScoreMiddle.activeSelf) {
            starScoreMiddle.GetComponent<Animator>().Play("StarScoreMiddleResultAnimation");
            starScoreMiddleEffect.GetComponent<Animator>().Play("StarScoreMiddleResultAnimation");
            if (totalValidStars == 3) {
                starScoreMiddleRayEffect.SetActive(true);
                starScoreMiddleRayEffect.GetComponent<Animator>().Play("StarScoreRayPopOut");
            }
        }
        yield return new WaitForSeconds(0.5f);
        if (starScoreRight.activeSelf) {
            starScoreRight.GetComponent<Animator>().Play("StarScoreRightResultAnimation");
            starScoreRightEffect.GetComponent<Animator>().Play("StarScoreRightResultAnimation");
            starScoreRightRayEffect.SetActive(true);
            starScoreRightRayEffect.GetComponent<Animator>().Play("StarScoreRayPopOut");
            var retryButton = GameObject.Find("GameInterfaces/OnGameInterface/ResultsPanel/ResultsPanelBody/RetryButton");
            retryButton.SetActive(false);
            var quitButton = GameObject.Find("GameInterfaces/OnGameInterface/ResultsPanel/ResultsPanelBody/QuitButton");
            quitButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 80f);
            perfectRibbon.SetActive(true);
        }
        GameObject.Find("OnGameInterface").GetComponent<Animator>().Play("FadeInResultsAnimation");
        var earnCoinsPanel = GameObject.Find("GameInterfaces/OnGameInterface/ResultsPanel/ResultsPanelBody/EarnCoinsPanel");
        if (!GetComponent<AdvertisementManager>().IsAdsReady()) {
            earnCoinsPanel.SetActive(false);
        }
    }
    public int GetFinalStarScore() {
        return totalValidStars;
    }
    public void FlagSpeedBreakTimer(bool flag) {
        startSpeedBreakTimer = flag;
    }
    /// <summary>
    /// Each comma-separated unlock key that isn't saved yet is added with value 0, so the key and
    /// value lists stay aligned by index.
    /// </summary>
    public void QuitAndSaveGame() {
        if (newBlockDataKey != "NONE") {
            var keys = newBlockDataKey.Split(',');
            for (var i = 0; i < keys.Length; ++i) {
                if (SaveManager.SAVEDATA.BLOCKPEDIADATAKEY.IndexOf(keys[i]) == -1) {
                    SaveManager.SAVEDATA.BLOCKPEDIADATAKEY.Add(keys[i]);
                    SaveManager.SAVEDATA.BLOCKPEDIAVALUE.Add(0);
                }
            }
        }
        if (newHammerDataKey != "NONE") {
            var keys = newHammerDataKey.Split(',');
            for (var i = 0; i < keys.Length; ++i) {
                if (SaveManager.SAVEDATA.HAMMERPEDIADATAKEY.IndexOf(keys[i]) == -1) {
                    SaveManager.SAVEDATA.HAMMERPEDIADATAKEY.Add(keys[i]);
                    SaveManager.SAVEDATA.HAMMERPEDIAVALUE.Add(0);
                }
            }
        }
        // Only PROLOGUE is mapped to save data. For any other chapter key these stay new local
        // lists that are not taken from SAVEDATA.
        List<string> chapterKeyList = new List<string>();
        List<int> chapterValueList = new List<int>();
        switch (chapterDataKey) {
            case "PROLOGUE":
                chapterKeyList = SaveManager.SAVEDATA.PROLOGUEDATAKEY;
                chapterValueList = SaveManager.SAVEDATA.PROLOGUEDATAVALUE;
                break;
        }
        // Keeps the best result: a stored 2 is raised by a 3 but not lowered by a 1, and a new
        // level key is appended.
        var currIndex = chapterKeyList.IndexOf(levelDataKey);
        if (currIndex != -1) {
            if (chapterValueList[currIndex] < totalValidStars) {
                chapterValueList[currIndex] = totalValidStars;
            }
        } else {
            chapterKeyList.Add(levelDataKey);
            chapterValueList.Add(totalValidStars);
        }
        // Retries reset to 3 on every quit. Save data is uploaded to the server only when GAMEOVER
        // is set.
        SaveManager.SAVEDATA.RETRYCOUNTER = 3;
        SaveManager.INSTANCE.SaveGameFile();
        if (GAMEOVER) {
            PLAYFABManager.UploadSaveDataPlayFabServer();
        }
        // The static speed-break state is cleared before leaving, so the next scene starts as a
        // normal level.
        speedBreakLevel = false;
        speedBreakStatus = string.Empty;
        PlayFabData.SERVERDATA.selectedSpeedBreakLevel = string.Empty;
        gameObject.GetComponent<LoadLevelManager>().LoadLevel("GameMenuScene");
    }
    /// <summary>
    /// Uses one retry when any remain, never going below 0, then reloads the active scene.
    /// </summary>
    public void RetryCurrentGame() {
        if (SaveManager.SAVEDATA.RETRYCOUNTER > 0) {
            --SaveManager.SAVEDATA.RETRYCOUNTER;
        }
        var name = SceneManager.GetActiveScene().name;
        gameObject.GetComponent<LoadLevelManager>().LoadLevel(name);
    }
    /// <summary>
    /// Flips the stored sound preference. Turning sound on restores the saved volume, which
    /// defaults to 1, and turning it off sets the AudioListener volume to 0.
    /// </summary>
    public void ToggleSoundButtonEvent() {
        if (PlayerPrefs.GetInt("Options_SoundFX", 1) == 0) {
            PlayerPrefs.SetInt("Options_SoundFX", 1);
            soundButton.GetComponent<Image>().sprite = soundEnabledSprite;
            AudioListener.volume = PlayerPrefs.GetFloat("Options_SoundFXVolume", 1);
        } else {
            PlayerPrefs.SetInt("Options_SoundFX", 0);
            soundButton.GetComponent<Image>().sprite = soundDisabledSprite;
            AudioListener.volume = 0;
        }
    }
}
