/*
 * Shows the hammer queue held in LevelManager.hammerLevelList: the front hammer's sprite and stats
 * with its block-rule icons, and up to five queued hammer panels stacked below inside a mask.
 * Sprites are found by name in two dictionaries that Awake builds from paired name and sprite
 * arrays. ConsumeHammer removes the front entry, refreshes the stats, adjusts the panel column
 * and, once the list is empty, raises the game-over flags and stops block selection. A flag set in
 * ConsumeHammer makes the next Update record each panel's position, and later frames ease every
 * panel 100 units up from that record.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class HammerManager : MonoBehaviour {
    public static HammerManager INSTANCE;
    public Image currentHammerImage;
    public Sprite glassPanelImage;
    public GameObject hammerShutter;
    public GameObject hammerAreaMask;
    public GameObject hammerPanelImage;
    public GameObject panelForDelete;
    public Text hammerStatName;
    public Text hammerStatAttack;
    public GameObject blocksIconPanel;
    public GameObject blockIconPrefab;
    public string[] hammerNames;
    public Sprite[] hammerSprites;
    public string[] blockIconNames;
    public Sprite[] blockIconSprites;
    /// <summary>
    /// Set by ConsumeHammer so that the next Update records the panel positions before the slide
    /// begins.
    /// </summary>
    private bool saveStartingPositions;
    /// <summary>
    /// Anchored positions of the mask's children, matched to them by child index; while it is
    /// empty, no slide runs.
    /// </summary>
    private List<Vector2> savedPanelStartingPos = new List<Vector2>();
    private Dictionary<string, Sprite> hammerPanelResources = new Dictionary<string, Sprite>();
    private Dictionary<string, Sprite> blockIconResources = new Dictionary<string, Sprite>();
    private void Awake() {
        INSTANCE = this;
        // The name and sprite arrays are paired by index, so a repeated name makes Dictionary.Add
        // throw, and a sprite array shorter than its name array gives an index error.
        for (var i = 0; i < hammerNames.Length; i++) {
            hammerPanelResources.Add(hammerNames[i], hammerSprites[i]);
        }
        for (var i = 0; i < blockIconNames.Length; i++) {
            blockIconResources.Add(blockIconNames[i], blockIconSprites[i]);
        }
    }
    private void Start() {
        InitializeHammerPanel();
    }
    private void Update() {
        // The record is taken in the frame after ConsumeHammer, when the consumed panel has
        // already been moved out of the mask and any new bottom panel has been added.
        if (saveStartingPositions) {
            foreach (Transform child in hammerAreaMask.transform) {
                savedPanelStartingPos.Add(child.GetComponent<RectTransform>().anchoredPosition);
            }
            saveStartingPositions = false;
        }
        // Each frame covers Time.deltaTime * 5 of the remaining distance to the recorded position
        // plus 100 on y, which is about 8% per frame at 60 fps, so the motion eases out and only
        // approaches its target. The record is not cleared here, so this keeps running every frame
        // after the first slide.
        if (savedPanelStartingPos.Count > 0) {
            for (var i = 0; i < hammerAreaMask.transform.childCount; ++i) {
                var child = hammerAreaMask.transform.GetChild(i);
                var currPos = child.GetComponent<RectTransform>().anchoredPosition;
                child.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(currPos, savedPanelStartingPos[i] + new Vector2(0, 100), Time.deltaTime * 5);
            }
        }
    }
    /// <summary>
    /// Expects at least one entry, since index 0 is read before any count check. Index 0 fills the
    /// main image and indexes 1 to at most 5 become panel copies.
    /// </summary>
    public void InitializeHammerPanel() {
        var hammerList = LevelManager.INSTANCE.hammerLevelList;
        currentHammerImage.sprite = GetHammerImage(hammerList[0].GetComponentInChildren<Hammer>().hammerName);
        InitializeHammerStatPanel();
        if (hammerList.Count > 1) {
            // With 4 hammers this makes 3 panels; with 6 or more it is capped at 5.
            var iterationCount = hammerList.Count >= 6 ? 5 : hammerList.Count - 1;
            for (var i = 1; i <= iterationCount; ++i) {
                var panelCopy = Instantiate(hammerPanelImage, hammerAreaMask.transform);
                var panelCopyPos = panelCopy.GetComponent<RectTransform>().anchoredPosition;
                // Panels are spaced 100 apart starting at -50, so i = 1 gives -50 and i = 5 gives
                // -450, which matches the 100-unit step of the slide in Update.
                panelCopy.GetComponent<RectTransform>().anchoredPosition = new Vector2(panelCopyPos.x, -50 + (-100 * (i - 1)));
                panelCopy.GetComponent<Image>().sprite = GetHammerImage(hammerList[i].GetComponentInChildren<Hammer>().hammerName);
            }
        }
    }
    /// <summary>
    /// Existing icons are destroyed first in both branches, so repeated calls don't stack icons.
    /// </summary>
    public void InitializeHammerStatPanel() {
        if (LevelManager.INSTANCE.hammerLevelList.Count > 0) {
            var hammer = LevelManager.INSTANCE.hammerLevelList[0].GetComponentInChildren<Hammer>();
            hammerStatName.text = hammer.hammerName;
            hammerStatAttack.text = hammer.hammerDamage.ToString();
            foreach (Transform child in blocksIconPanel.transform) {
                Destroy(child.gameObject);
            }

            // Icons go in rows of three, 28 apart from x = 10. With more than three rules the
            // first row sits at y = 12 and the second at y = -14. With three or fewer they stay at
            // y = 0 and are scaled to 0.3. For five rules the positions are (10,12), (38,12),
            // (66,12), (10,-14) and (38,-14).
            var blockIconPosY = 0;
            var middlePositionOffsetX = 10;
            if (hammer.blockRules.Length > 3) {
                blockIconPosY = 12;
            }
            for (var i = 0; i < hammer.blockRules.Length; ++i) {
                var blockIcon = Instantiate(blockIconPrefab, blocksIconPanel.transform);
                if (hammer.blockRules.Length <= 3) {
                    blockIcon.GetComponent<RectTransform>().localScale = new Vector2(0.3f, 0.3f);
                }
                blockIcon.GetComponent<Image>().sprite = GetBlockIconImage(hammer.blockRules[i]);
                blockIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(middlePositionOffsetX, blockIconPosY);
                middlePositionOffsetX += 28;
                if (i == 2) {
                    blockIconPosY = -14;
                    middlePositionOffsetX = 10;
                }
            }
        } else {
            hammerStatName.text = "EMPTY";
            hammerStatAttack.text = "0";
            foreach (Transform child in blocksIconPanel.transform) {
                Destroy(child.gameObject);
            }
        }
    }
    /// <summary>
    /// Restarts the shutter animation from its first frame, then removes the front hammer and
    /// updates the stats and the count text.
    /// </summary>
    public void ConsumeHammer() {
        hammerShutter.GetComponent<Animator>().Play("ShutterAnimation", -1, 0);
        var hammerList = LevelManager.INSTANCE.hammerLevelList;
        hammerList.RemoveAt(0);
        InitializeHammerStatPanel();
        LevelManager.INSTANCE.hammerQuantity.text = hammerList.Count.ToString();
        if (hammerList.Count > 0) {
            // The top panel is dropped only once it has slid above y = 40; a panel made at -50
            // reaches about +50 after one slide. It is reparented first so that it leaves the
            // mask's child list at once, because Destroy only takes effect at the end of the
            // frame.
            if (hammerAreaMask.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y > 40) {
                hammerAreaMask.transform.GetChild(0).SetParent(panelForDelete.transform);
                Destroy(panelForDelete.transform.GetChild(0).gameObject);
            }
            // With six or more left, hammerList[5] has no panel yet, so one is added at -550, and
            // the slide lifts it to the last slot at -450.
            if (hammerList.Count >= 6) {
                var panelCopy = Instantiate(hammerPanelImage, hammerAreaMask.transform);
                var panelCopyPos = panelCopy.GetComponent<RectTransform>().anchoredPosition;
                panelCopy.GetComponent<RectTransform>().anchoredPosition = new Vector2(panelCopyPos.x, -550);
                panelCopy.GetComponent<Image>().sprite = GetHammerImage(hammerList[5].GetComponentInChildren<Hammer>().hammerName);
            }
            // Clearing and re-flagging restarts the slide from the current positions, so a consume
            // during an unfinished slide still moves each panel 100 units from where it is.
            savedPanelStartingPos.Clear();
            saveStartingPositions = true;
        } else {
            // The last hammer is gone, so the empty glass sprite is shown, the panels are removed
            // and LevelManager's game-over flags are raised.
            currentHammerImage.sprite = glassPanelImage;
            foreach (Transform child in hammerAreaMask.transform) {
                Destroy(child.gameObject);
            }
            LevelManager.INSTANCE.GAMEOVER = true;
            LevelManager.INSTANCE.GAMEOVERFLAG = true;
            PlayerControlManager.INSTANCE.blockSelectionEnabled = false;
        }
    }
    /// <summary>
    /// Returns null for an unknown name, because TryGetValue leaves the out value at its default.
    /// </summary>
    public Sprite GetHammerImage(string hammerName) {
        hammerPanelResources.TryGetValue(hammerName, out var ico);
        return ico;
    }
    public Sprite GetBlockIconImage(string blockIconName) {
        blockIconResources.TryGetValue(blockIconName, out var ico);
        return ico;
    }
}
