/*
 * Shows a panel with the selected block's image, name and a hit-point bar, and keeps the bar in
 * step with damage. Once the block reaches zero health, it hides the panel 1.5 seconds later.
 * ShowBlockStat has to run before UpdateHPBlockStat, because it opens the panels and resets the
 * timer that the delayed hide counts from.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlockStatManager :MonoBehaviour {

	public static BlockStatManager INSTANCE;

	public GameObject blockStatsPanel;
	public GameObject hitPointsPanel;

	public Text blockNameLabel;
	public Text hitPointsLabel;

	public RectTransform hitPointsBar;

	private bool hideBlockStatPanel;
	/// <summary>
	/// Counts up only while hideBlockStatPanel is set, and only ShowBlockStat resets it to zero.
	/// </summary>
	private float blockStatPanelTimer;

	void Awake() {
		INSTANCE = this;

		blockStatsPanel.SetActive (false);
		hitPointsPanel.SetActive (false);
	}

	void Update() {
		if (hideBlockStatPanel) {
			blockStatPanelTimer += Time.deltaTime;
			if (blockStatPanelTimer >= 1.5f) {
				hideBlockStatPanel = false;
				blockStatsPanel.SetActive (false);
				hitPointsPanel.SetActive (false);
			}
		}
	}

	public void ShowBlockStat(Block currentSelectedBlock) {
		blockStatsPanel.SetActive (true);
		hitPointsPanel.SetActive (true);

		blockStatsPanel.GetComponent<Image> ().sprite = currentSelectedBlock.blockStatsImage;
		blockNameLabel.text = currentSelectedBlock.blockName;
		hitPointsLabel.text = currentSelectedBlock.blockHealth.ToString() + " / " + currentSelectedBlock.GetOriginalHealth().ToString();

		// Scales the full 336-unit bar by remaining health using integer math; for example, 50 of
		// 200 health gives 336 * 50 / 200 = 84.
		int width = 336 * currentSelectedBlock.blockHealth / currentSelectedBlock.GetOriginalHealth();
		hitPointsBar.sizeDelta = new Vector2 (width, 88);


		hideBlockStatPanel = false;
		blockStatPanelTimer = 0f;
	}

	public void UpdateHPBlockStat(Block currentSelectedBlock) {
		hitPointsLabel.text = currentSelectedBlock.blockHealth.ToString() + " / " + currentSelectedBlock.GetOriginalHealth().ToString();

		int width = 336 * currentSelectedBlock.blockHealth / currentSelectedBlock.GetOriginalHealth();
		hitPointsBar.sizeDelta = new Vector2 (width, 88);

		if (currentSelectedBlock.blockHealth <= 0) {
			hideBlockStatPanel = true;
		}
	}

	public void HideBlockStat() {
		blockStatsPanel.SetActive (false);
		hitPointsPanel.SetActive (false);

		blockNameLabel.text = "Block Name";
		hitPointsLabel.text = "1 / 1";
		hitPointsBar.sizeDelta = new Vector2 (336, 88);
	}

}
