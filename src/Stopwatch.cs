/*
 * Runs the time rush stopwatch. It counts down from startingTime, shows whole seconds and raises
 * the last-five-seconds animation flag. At zero it sets both game over flags, disables selection
 * and tears itself down. It also tears itself down when game over is set elsewhere, while
 * StopTimer and StartTimer pause and resume both the count and the animator.
 */
using UnityEngine;
using UnityEngine.UI;

public class Stopwatch : MonoBehaviour {

    public GameObject cloudEffect;
    public int startingTime = 30;

    private float currentTimer;
    private bool timerDestroyFlag;
    private bool timerContinueUpdate = true;

    void Awake() {
        this.currentTimer = startingTime;
    }

    void Update() {
        if (this.timerContinueUpdate && !LevelManager.INSTANCE.GAMEOVER) {
            if (currentTimer > 0f) {
                this.currentTimer -= Time.deltaTime;
                // In the last frame the timer can drop below 0, where Floor gives -1; that value
                // is skipped, so the label stays at 0.
                if (Mathf.Floor(this.currentTimer) != -1) {
                    this.transform.Find("TimerText").GetComponent<Text>().text = Mathf.Floor(this.currentTimer).ToString();
                }

                // Floor equals 5 for the whole second between 6 and 5, so the flag is set on every
                // frame in that span.
                if (Mathf.Floor(this.currentTimer) == 5f) {
                    this.GetComponent<Animator>().SetBool("Last5SecondFlag", true);
                }
            }
            else {
                LevelManager.INSTANCE.GAMEOVER = true;
                LevelManager.INSTANCE.GAMEOVERFLAG = true;
                PlayerControlManager.INSTANCE.blockSelectionEnabled = false;
                this.timerDestroyFlag = true;
                this.StopAndDestroyTimer();
            }
        }
        // timerDestroyFlag ensures teardown happens once, whether game over came from this timer
        // or elsewhere.
        if (LevelManager.INSTANCE.GAMEOVER && !this.timerDestroyFlag) {
            this.timerDestroyFlag = true;
            this.StopAndDestroyTimer();
        }
    }

    public void StopTimer() {
        this.timerContinueUpdate = false;
        this.GetComponent<Animator>().speed = 0;
    }

    public void StartTimer() {
        this.timerContinueUpdate = true;
        this.GetComponent<Animator>().speed = 1;
    }

    public void StopAndDestroyTimer() {
        this.timerContinueUpdate = false;
        // Switching the cloud effect off and then on re-enables it even if it was already active.
        this.cloudEffect.SetActive(false);
        this.cloudEffect.SetActive(true);
        // The stopwatch object is removed 0.5 s after teardown.
        Destroy(this.gameObject, 0.5f);
    }

}
