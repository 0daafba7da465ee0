/*
 * Turns taps during a level into block selection and attacks. A single touch that ends where it
 * began is raycast from the main camera. A tap on an unselected block highlights it and shows its
 * stats. A tap on the selected block spawns the front hammer from LevelManager.hammerLevelList and
 * aims it at that block. Tapping empty space clears the highlights and hides the stats, and
 * listeners on touchEventDelegate receive SELECT or ATTACK.
 */
using UnityEngine;
public class PlayerControlManager : MonoBehaviour {
    public delegate void PerformedTouchEvent(string type);

    public static PlayerControlManager INSTANCE;
    public bool blockSelectionEnabled = true;
    public bool enableAttacking = true;
    public PerformedTouchEvent touchEventDelegate;
    private Vector2 initialTouchPos;
    private void Awake() {
        INSTANCE = this;
    }
    private void Update() {
        var touchCount = Input.touchCount;
        // Input is ignored after game over, while paused, while selection is off, and whenever
        // more or fewer than one finger is down.
        if ((LevelManager.INSTANCE.GAMEOVER == false && LevelManager.INSTANCE.GAMEPAUSED == false) && blockSelectionEnabled && touchCount == 1) {
            var touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began) {
                initialTouchPos = touch.position;
            } else if (touch.phase == TouchPhase.Ended) {
                if (initialTouchPos == touch.position) {
                    var ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                    if (Physics.Raycast(ray, out var hit)) {
                        if (hit.collider.gameObject.tag.Equals("Blocks")) {
                            var block = hit.collider.gameObject.GetComponent<Block>();
                            if (block.isSelected == false) {
                                Block.RemoveAllBlockHighlightColor();
                                hit.collider.GetComponent<Block>().HighlightCube();
                                BlockStatManager.INSTANCE.ShowBlockStat(hit.collider.gameObject.GetComponent<Block>());
                                if (touchEventDelegate != null) {
                                    touchEventDelegate("SELECT");
                                }
                            } else if (enableAttacking && !block.isBeingDestroyed) {
                                // The block is marked and selection is switched off before the
                                // hammer spawns, which stops a second attack on this block and any
                                // further taps. Nothing here turns selection back on.
                                block.isBeingDestroyed = true;
                                blockSelectionEnabled = false;
                                // The front entry is instantiated as a prefab and stays in the
                                // list; HammerManager.ConsumeHammer is what removes entries.
                                var hammerPrefab = LevelManager.INSTANCE.hammerLevelList[0];
                                var hammer = Instantiate(hammerPrefab).GetComponentInChildren<Hammer>();
                                hammer.SetHammerOrientation(hit);
                                hammer.SetTargetAndValidate(block);
                                if (touchEventDelegate != null) {
                                    touchEventDelegate("ATTACK");
                                }
                            }
                        }
                    } else {
                        Block.RemoveAllBlockHighlightColor();
                        BlockStatManager.INSTANCE.HideBlockStat();
                    }
                }
            }
        }
    }
}
