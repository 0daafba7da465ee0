using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the tutorial by the index of the active dialog; each step keys off an exact
/// currentDialogCount value, so reordering the dialogs array shifts every step.
/// </summary>
public class TutorialManager : MonoBehaviour 
{
    public int currentDialogCount;
	public Animator OnGameInterface;
	public Slider ZoomSlider;
	public GameObject blockStatsPanel;
	public GameObject[] dialogs;

	// Private Variables
	private int leftSwipeCounter;
	private int rightSwipeCounter;
	private bool zoomInMax;
	private bool zoomOutMax;
	private bool zoomFinished;
	private bool pressHoldHammerStatIndicator;
	private bool releaseHammerStatIndicator;
	private bool pressHoldHammerStatFlag;
	private bool releaseHammerStatFlag;
	private bool hammerStatFinished;
	private bool blockSelectSingleFinished;
	private int blockSelectionCounter;

	// Use this for initialization
	void Start() 
	{
		// On Game Operations
		LevelManager.INSTANCE.GAMEPAUSED = true;
        // Block selection stays off until a dialog turns it back on through
        // ToggleSelectionOfBlocks.
        PlayerControlManager.INSTANCE.blockSelectionEnabled = false;

		// Initialize Event Handlers
		CameraControlManager.INSTANCE.swipeEventDelegate += DetermineSwipeEvent;
		// Both handlers are removed again once their last task is done, so later swipes and
		// touches no longer reach the tutorial.
		PlayerControlManager.INSTANCE.touchEventDelegate += DetermineTouchEvent;
		
	}
	
	// Update is called once per frame
	void Update() 
	{
		// Camera Zoom In and Zoom Out Tutorial
		if(currentDialogCount == 16)
		{
			// Execute Tutorial Zoom Out
			if(zoomOutMax == false && ZoomSlider.value == 1.0f)
			{
				// The slider reads 1 at full zoom out and 0 at full zoom in; exact float equality
				// means only the slider ends count.
				dialogs[currentDialogCount].transform.Find("CheckboxSprite2").GetComponent<Animator>().Play("CheckboxCompleteAnimation");
				zoomOutMax = true;
				LevelManager.INSTANCE.GetComponent<AudioSource>().PlayOneShot(LevelManager.INSTANCE.starScoreSoundEffect,1);
			}

			// Execute Tutorial Zoom In
			else if(zoomInMax == false && ZoomSlider.value == 0.0f)
			{
				dialogs[currentDialogCount].transform.Find("CheckboxSprite1").GetComponent<Animator>().Play("CheckboxCompleteAnimation");
				zoomInMax = true;
				LevelManager.INSTANCE.GetComponent<AudioSource>().PlayOneShot(LevelManager.INSTANCE.starScoreSoundEffect,1);
			}

			// Check for finishing Zoom Out and Zoom In
			if(zoomFinished == false && zoomInMax && zoomOutMax)
			{
				zoomFinished = true;
				Invoke("ShowNextDialog", 1.5f);
			}
		}

		// Execute Tutorial Hammer Statistic
		else if(currentDialogCount == 20)
		{
			// Press Hold on Hammer Stat Indicator
			if(pressHoldHammerStatIndicator == true && pressHoldHammerStatFlag == false)
			{
				// The flag keeps the checkbox animation and sound to a single play while the
				// indicator stays held.
				pressHoldHammerStatFlag = true;
				dialogs[currentDialogCount].transform.Find("CheckboxSprite1").GetComponent<Animator>().Play("CheckboxCompleteAnimation");
				LevelManager.INSTANCE.GetComponent<AudioSource>().PlayOneShot(LevelManager.INSTANCE.starScoreSoundEffect,1);
			}
			// Release Press Hold on Hammer Stat Indicator
			else if (releaseHammerStatIndicator == true && releaseHammerStatFlag == false)
			{
				releaseHammerStatFlag = true;
				dialogs[currentDialogCount].transform.Find("CheckboxSprite2").GetComponent<Animator>().Play("CheckboxCompleteAnimation");
				LevelManager.INSTANCE.GetComponent<AudioSource>().PlayOneShot(LevelManager.INSTANCE.starScoreSoundEffect,1);
			}

			// Check for Hammer Hold and Release
			if(hammerStatFinished== false && pressHoldHammerStatFlag == true && releaseHammerStatFlag == true)
			{
				hammerStatFinished = true;
				Invoke("ShowNextDialog", 1.5f);
			}
		}

		// Check for Select of Single Block
		else if (currentDialogCount == 22 && blockSelectSingleFinished == false && blockStatsPanel.activeSelf)
		{
			// On Select of Block Detected, Terminate to Select Blocks Ability
			blockSelectSingleFinished = true;
			PlayerControlManager.INSTANCE.blockSelectionEnabled = false;
			Invoke("ShowNextDialog", 1f);
		}
	}

	//
	// Iterates the tutorial manager to the next tutorial dialog
	//
	public void ShowNextDialog()
	{
        // Disable Current Dialog
        dialogs[currentDialogCount].SetActive(false);
		// No bounds check, so calling this on the last dialog throws on the array index.
		currentDialogCount++;

        // Enable Next Dialog
        dialogs[currentDialogCount].SetActive(true);

		// For On Game Movement Tutorial Show Arrow Swipe Animation
		if(currentDialogCount == 4)
		{
            // Initialize Game and Animation
            LevelManager.INSTANCE.GAMEPAUSED = false;
            // Swipe steps unpause the game so the camera can move; the finishing swipe pauses it
            // again.
            dialogs[currentDialogCount].transform.Find("SwipeArrow").GetComponent<Animator>().Play("ArrowSwipeAnimation");
        }

        // For On Game Movement Tutorial Show Arrow Swipe Animation
        else if (currentDialogCount == 7)
        {
            // Initialize Game and Animation
            LevelManager.INSTANCE.GAMEPAUSED = false;
            dialogs[currentDialogCount].transform.Find("SwipeArrow").GetComponent<Animator>().Play("ArrowSwipeAnimation");
        }

        // For Pitch Angle Change
        else if (currentDialogCount == 10)
        {
            // Initialize Game and Animation
            LevelManager.INSTANCE.GAMEPAUSED = false;
            dialogs[currentDialogCount].transform.Find("SwipeArrow").GetComponent<Animator>().Play("ArrowSwipeAnimation");
        }

        // For Pitch Angle Change
        else if (currentDialogCount == 13)        
        {
            // Initialize Game and Animation
            LevelManager.INSTANCE.GAMEPAUSED = false;
            dialogs[currentDialogCount].transform.Find("SwipeArrow").GetComponent<Animator>().Play("ArrowSwipeAnimation");
        }

		// For Camera Zoom
		else if(currentDialogCount == 15)
		{
            // Show Zoom Slider
			OnGameInterface.Play("TutorialShowZoomSlider");
		}

        // For Camera Zoom
        else if (currentDialogCount == 16)
        {
            // Initialize Animation
            dialogs[currentDialogCount].transform.Find("SwipeArrowUp").GetComponent<Animator>().Play("ArrowSwipeAnimation");
            dialogs[currentDialogCount].transform.Find("SwipeArrowDown").GetComponent<Animator>().Play("ArrowSwipeAnimation");
        }

        // For Show Hammer Stats Tutorial
        else if (currentDialogCount == 18)
        {
            // Show Hammer Stat Panel
            OnGameInterface.Play("TutorialShowHammerPanel");
        }

        // For Show Hammer Stats Tutorial
        else if (currentDialogCount == 20)
        {
            // Initialize Animation
            dialogs[currentDialogCount].transform.Find("SwipeArrow").GetComponent<Animator>().Play("ArrowPointAnimation");
        }

        // For Execute Attack Tutorial
        else if (currentDialogCount == 27)
        {
            // Iterate through Blocks Container 
            foreach (Transform item in GameObject.Find("BlocksContainer").transform)
            {
                //Iterate only Blue Block Container
                if (item.gameObject.name != "Blue Block")
                {
                    // Disable all other Blocks
                    item.GetComponentInChildren<BoxCollider>().enabled = false;
                }
            }
        }

		// For Show Score Panel Tutorial
		else if (currentDialogCount == 29)
		{
            // Show Score Panel and Game Score
			OnGameInterface.Play("TutorialShowScorePanel");
            // Makes the star effect container visible; nothing shown here sets its alpha back.
            GameObject.Find("MiniStarEffectContainer").GetComponent<CanvasGroup>().alpha = 1;
        }
    }
   
	//
	// This function detects if theres a swipe CameraSwipeEvent
	//
	void DetermineSwipeEvent(string type, float upDownAngle)
	{
		// For Left Swipe Detection
		if(type == "LEFT" && currentDialogCount == 4)
		{
			// Increment Counter and Update Task Description
			leftSwipeCounter++;
			// The shown count is clamped to 5, since swipes past the fifth still raise the
			// counter.
			dialogs[currentDialogCount].transform.Find("TaskDescription").GetComponent<Text>().text = "Perform a <color=yellow>Left Swipe</color> (" + Mathf.Clamp(leftSwipeCounter,0,5) + " of 5)";

			// On 5 Times Swipe
			if (leftSwipeCounter == 5)
			{
				dialogs[currentDialogCount].transform.Find("CheckboxSprite").GetComponent<Animator>().Play("CheckboxCompleteAnimation");
                LevelManager.INSTANCE.GetComponent<AudioSource>().PlayOneShot(LevelManager.INSTANCE.starScoreSoundEffect,1);
                LevelManager.INSTANCE.GAMEPAUSED = true;
				Invoke("ShowNextDialog",1.5f);
			}
		}

		// For Right Swipe Detection
		else if(type == "RIGHT" && currentDialogCount == 7)
		{
			// Increment Counter and Update Task Description
			rightSwipeCounter++;
			dialogs[currentDialogCount].transform.Find("TaskDescription").GetComponent<Text>().text = "Perform a <color=yellow>Right Swipe</color> (" + Mathf.Clamp(rightSwipeCounter,0,5) + " of 5)";

			// On 5 Times Swipe
			if (rightSwipeCounter == 5)
			{
				dialogs[currentDialogCount].transform.Find("CheckboxSprite").GetComponent<Animator>().Play("CheckboxCompleteAnimation");
                LevelManager.INSTANCE.GetComponent<AudioSource>().PlayOneShot(LevelManager.INSTANCE.starScoreSoundEffect,1);
                LevelManager.INSTANCE.GAMEPAUSED = true;
				Invoke("ShowNextDialog",1.5f);
			}
		}

        // For Pitch Angle Change Tutorial
        else if (type == "UP" && currentDialogCount == 10)
        {
            // On Success Swipe
            if (upDownAngle == -45)
            {
                dialogs[currentDialogCount].transform.Find("CheckboxSprite").GetComponent<Animator>().Play("CheckboxCompleteAnimation");
                LevelManager.INSTANCE.GetComponent<AudioSource>().PlayOneShot(LevelManager.INSTANCE.starScoreSoundEffect,1);
                LevelManager.INSTANCE.GAMEPAUSED = true;
                Invoke("ShowNextDialog", 1.5f);
            }
        }

        // For Pitch Angle Change Tutorial
        else if (type == "DOWN" && currentDialogCount == 13)
        {
            // On Success Swipe
            if (upDownAngle == 45)
            {
                dialogs[currentDialogCount].transform.Find("CheckboxSprite").GetComponent<Animator>().Play("CheckboxCompleteAnimation");
                LevelManager.INSTANCE.GetComponent<AudioSource>().PlayOneShot(LevelManager.INSTANCE.starScoreSoundEffect,1);
                LevelManager.INSTANCE.GAMEPAUSED = true;
                // This is the last swipe task, so the swipe handler is removed and the game stays
                // paused for the dialogs that follow.
                CameraControlManager.INSTANCE.swipeEventDelegate -= DetermineSwipeEvent;
                Invoke("ShowNextDialog", 1.5f);
            }
        }    
    } 

	//
	// This function detects if theres a touch event
	//
	void DetermineTouchEvent(string type)
	{
		// For Select Block Tutorial
		if(type == "SELECT" && currentDialogCount == 24)
		{
			// Increment Counter and Update Task Description
			blockSelectionCounter++;
			dialogs[currentDialogCount].transform.Find("TaskDescription").GetComponent<Text>().text = "<color=yellow>Select</color> a Block 5 times (" + Mathf.Clamp(blockSelectionCounter,0,5) + " of 5)";

			// On 5 Times Select
			if (blockSelectionCounter == 5)
			{
				dialogs[currentDialogCount].transform.Find("CheckboxSprite").GetComponent<Animator>().Play("CheckboxCompleteAnimation");
                LevelManager.INSTANCE.GetComponent<AudioSource>().PlayOneShot(LevelManager.INSTANCE.starScoreSoundEffect,1);

                // Disable Selection of Blocks
                PlayerControlManager.INSTANCE.blockSelectionEnabled = false;
                // Selection is turned off first so that clicks during the delay cannot push the
                // counter past 5.
                Invoke("ShowNextDialog", 1.5f);
			}
		}

		// For Execute Attack Tutorial
		else if(type == "ATTACK" && currentDialogCount == 27)
		{
			// Attack Success, execute tutorial closure
			dialogs[currentDialogCount].transform.Find("CheckboxSprite").GetComponent<Animator>().Play("CheckboxCompleteAnimation");
            LevelManager.INSTANCE.GetComponent<AudioSource>().PlayOneShot(LevelManager.INSTANCE.starScoreSoundEffect,1);
            // Colliders come back on for every block, undoing the lock set when dialog 27 opened.
            LevelManager.INSTANCE.GAMEPAUSED = true;

			// Iterate through Blocks Container 
			foreach (Transform item in GameObject.Find("BlocksContainer").transform)
			{
				// Enable all Blocks
				item.GetComponentInChildren<BoxCollider>().enabled = true;
			}

			// Terminate Event Delegates
			PlayerControlManager.INSTANCE.touchEventDelegate -= DetermineTouchEvent;

			// Delay Calling Show Next Dialog to finish Animation
			Invoke("ShowNextDialog",2f);
		}
	}

	//
	// Update Hammer Stat Tutorial Flags
	//
	public void UpdatePressHoldHammerStatIndicator(bool flag)
	{
		// Input outside dialog 20 is ignored, so stray presses earlier on can't mark the task
		// early.
		if(currentDialogCount == 20)
		{
			pressHoldHammerStatIndicator = flag;
		}
	}

	//
	// Update Hammer Stat Tutorial Flags
	//
	public void UpdateReleaseHammerStatIndicator(bool flag)
	{
		if(currentDialogCount == 20)
		{
			releaseHammerStatIndicator = flag;
		}
	}

    //
    // Toggles the condition state for selection of blocks in Player Control Manager
    // 
    public void ToggleSelectionOfBlocks(bool flag)
    {
        PlayerControlManager.INSTANCE.blockSelectionEnabled = flag;
    }


    //
    // Toggles the condition state for attacking of blocks in Player Control Manager
    // 
    public void ToggleAttackingOfBlocks(bool flag)
    {
        PlayerControlManager.INSTANCE.enableAttacking = flag;
    }
}
