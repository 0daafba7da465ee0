using UnityEngine;

/// <summary>
/// Each public method here is called from an animation event, so the method names must match the
/// event names in the clips.
/// </summary>
public class GameMenuAnimationScript : MonoBehaviour {

	/* Switches the visibility state of the game menu panel.
	   
	   Triggered by game menu panel close animation.
	*/
	public void GameMenuPanelDeactivate() {
		this.gameObject.SetActive (false);
	}


	/* Switches the visibility state of the game menu panel's parent gameobject.
	   
	   Triggered by settings panel close animation.
	*/
	public void GameMenuPanelParentDeactivate() {
		this.transform.parent.gameObject.SetActive (false);
	}


	/* Triggers an event when the new block dialogbox has closed.
	   
	   Deactivates the new block camera and closes the new block dialog.
	*/
	public void NewBlockDialogCloseEvent() {
        // GameObject.Find only returns active objects, so ThirdCamera must still be active when
        // this event fires.
        GameObject.Find("CameraHandler/MainCamera/ThirdCamera").SetActive(false);
        this.transform.parent.gameObject.SetActive (false);
	}


    /* Enables the pedia control in the menu scene
     * used for Animation Clip
     */
    public void EnableInteractivePediaControl()
    {
        GameMenuManager.INSTANCE.pediaManager.enableControl = true;
    }


    /* Triggers an event when the time rush banner animation ends
     * Explodes the banner
     * passes the gameObject to instantiate
    */
    public void ExplodeTimeRushBanner(GameObject prefab) {
        // The banner hides itself and the explosion is spawned under the same parent, so it stays
        // in the banner's UI hierarchy.
        this.gameObject.SetActive(false);
        Instantiate(prefab, this.transform.parent);
    }


    // text is passed down via animation frame event
    // for the countdown animation
    public void UpdateCountdownText(string text) {
        this.GetComponent<UnityEngine.UI.Text>().text = text;
        // These strings must match the event parameters exactly. The cloud effect shows on the
        // last count before GO.
        if (text == "1") {
            GameObject.Find("GameInterfaces/TimeRushScreen").transform.Find("CloudEffect").gameObject.SetActive(true);
        }
        else if (text == "GO") {
            // Block selection and attacking both stay locked until the GO frame.
            PlayerControlManager.INSTANCE.blockSelectionEnabled = true;
            PlayerControlManager.INSTANCE.enableAttacking = true;
            GameObject.Find("GameInterfaces/TimeRushScreen").transform.Find("Stopwatch").gameObject.SetActive(true);
        }
    }


    // text is passed down via animation frame event
    // this is for the speed break level
    public void UpdateCountdownTextSpeedBreak(string text) {
        this.GetComponent<UnityEngine.UI.Text>().text = text;
        if (text == "GO") {
            PlayerControlManager.INSTANCE.blockSelectionEnabled = true;
            PlayerControlManager.INSTANCE.enableAttacking = true;
            LevelManager.INSTANCE.speedBreakTimerLabel.gameObject.SetActive(true);
            LevelManager.INSTANCE.FlagSpeedBreakTimer(true);
        }
    }

    // used in the "speed_break_results_animation" event
    public void SpeedBreakResultsEvent() {
        if (LevelManager.speedBreakStatus == "SUCCESS") {
            // The label carries rich-text size tags, which are stripped so that float.Parse sees
            // only the number.
            string time = LevelManager.INSTANCE.speedBreakTimerLabel.text.Replace("<size=35>",string.Empty).Replace("</size>",string.Empty);
            // Multiply it with -100 to make it a whole integer and have the lower scores at the top
            // Since the level is to break completely all blocks fastes time is the least time it took to break
            int finalResult = (int)Mathf.Round(float.Parse(time) * -100);
            PLAYFABManager.PostStatisticScore(PlayFabData.SERVERDATA.selectedSpeedBreakLevel, finalResult);
        }
        // The post above reads selectedSpeedBreakLevel, so it must run before these resets. Static
        // state survives the scene load and has to be cleared here.
        LevelManager.speedBreakLevel = false;
        LevelManager.speedBreakStatus = string.Empty;
        PlayFabData.SERVERDATA.selectedSpeedBreakLevel = string.Empty;
        // Load Menu Scene
        LevelManager.INSTANCE.GetComponent<LoadLevelManager>().LoadLevel("GameMenuScene");
    }


    // loads the first ranking data panel
    public void LoadFirstRankingData() {
        GameMenuManager.INSTANCE.SpeedRunButtonEvent(1);
    }
}
