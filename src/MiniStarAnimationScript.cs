/*
 * Animates a UI star that, once StartMoving is called, slides toward the top centre of the screen.
 * On arrival it shrinks, updates the star scoreboard, plays its sound and is destroyed after 0.5
 * s.
 */
using UnityEngine;

public class MiniStarAnimationScript : MonoBehaviour {

    private Vector2 finalPosition;

    private bool startMoving;

    private void Awake() {
        // On a 1920x1080 screen the target is (960, 1004.4); Screen.width / 2 is integer division.
        finalPosition = new Vector2(Screen.width / 2, Screen.height - (Screen.height*0.07f));
        this.startMoving = false;
    }

    private void Update() {
        if (startMoving) {
            Vector2 currentPosition = this.GetComponent<RectTransform>().anchoredPosition;
            // Movement stops once the star is within 3 px of the target, so the arrival branch
            // runs once.
            if (Vector3.Distance(currentPosition, finalPosition) >= 3f) {
                // The star moves a fixed 2.5% of screen height per frame (27 px at 1080),
                // independent of frame time.
                this.GetComponent<RectTransform>().anchoredPosition = Vector2.MoveTowards(currentPosition, finalPosition, Screen.height * 0.025f);
            } else {
                this.startMoving = false;
                this.GetComponent<RectTransform>().localScale = new Vector3(0.3f,0.3f,0.3f);
                LevelManager.INSTANCE.UpdateStarScoreBoard();
                this.GetComponent<AudioSource>().Play();
                Destroy(this.gameObject,0.5f);
            }
        }
    }

    /* triggers an Event that starts animation
    */
    public void StartMoving() {
        this.startMoving = true;
    }
}
