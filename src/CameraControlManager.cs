/*
 * Turns single-finger swipes into stepped camera rotations, and a slider value into camera
 * distance. Horizontal swipes step yaw through eight wrapping 45-degree targets, and vertical
 * swipes step pitch through three clamped targets and relabel the view. Each accepted swipe is
 * reported through swipeEventDelegate, with the pitch angle for vertical ones. Update eases toward
 * the target every frame, even while paused or after game over.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraControlManager : MonoBehaviour {

	public static CameraControlManager INSTANCE;

	public float minSwipeDistance;
	public int minCameraDistance;
	public int maxCameraDistance;
	public bool enableSwipe;

	public Transform cameraHandler;

	public Text cameraViewText;

	public delegate void PerformedSwipeEvent(string type, float upDownAngle = 0f);
	public PerformedSwipeEvent swipeEventDelegate;


	private bool isSwipe;
	private Vector2 swipeStartPos;

	private Quaternion finalRotation;

	/// <summary>
	/// Yaw targets in order: a right swipe steps forward and wraps from -45 back to 0, and a left
	/// swipe steps back and wraps from 0 to -45.
	/// </summary>
	private float[] rotationLeftRightValues = { 0f, 45f, 90f, 135f, 180f, -135f, -90f, -45f };
	/// <summary>
	/// Indexed together with cameraViewValues, so index 0 is 45 degrees and TOP, and index 2 is -45
	/// and BOTTOM; a swipe up raises the index.
	/// </summary>
	private float[] rotationUpDownValues = { 45, 0f, -45 };
	private string[] cameraViewValues = { "TOP", "MIDDLE", "BOTTOM" };

	private int currentRotationLeftRight;
	private int currentRotationUpDown;

	void Awake() {
		INSTANCE = this;

		isSwipe = false;
		swipeStartPos = Vector2.zero;

		// Starting from the current rotation keeps the camera still until the first swipe sets a
		// target from the tables.
		finalRotation = transform.rotation;

		ZoomSliderChangedValue (0.5f);
	}


	void Update () {
		if (LevelManager.INSTANCE.GAMEOVER == false && LevelManager.INSTANCE.GAMEPAUSED == false) {
			//Check to see if user has touched the screen and the state of each touch
			if (Input.touchCount > 0) {
				//We are only going to check the first touch which counts as finger #1 
				Touch firstTouch = Input.touches [0];

				//Check the phase of that touch
				switch (firstTouch.phase) {
				//When finger number one hits the screen we want to record where they touched
				case TouchPhase.Began:
					isSwipe = true;
					swipeStartPos = firstTouch.position;
					break;

				//When the touch is cancelled we can reset the check flag
				case TouchPhase.Canceled:
					isSwipe = false;
					break;	
				case TouchPhase.Ended:
					//When they remove their finger from the screen we evaluate the swipe
					float swipeDistance = (firstTouch.position - swipeStartPos).magnitude;

					if (enableSwipe == true && isSwipe == true && swipeDistance > minSwipeDistance) {
						Vector2 currentSwipe = firstTouch.position - swipeStartPos;
						Vector2 swipeDirection = Vector2.zero;

						//Check whether the swipe is mostly horizontal or vertical
						if (Mathf.Abs (currentSwipe.x) > Mathf.Abs (currentSwipe.y)) {
							// The larger axis wins, so a swipe of (120, -80) counts as right;
							// equal axes fall to the vertical branch.
							swipeDirection = Vector2.right * Mathf.Sign (currentSwipe.x);
						} else {
							swipeDirection = Vector2.up * Mathf.Sign (currentSwipe.y);
						}

						if (swipeDirection.x != 0) {
							if (swipeDirection.x > 0) {
								currentRotationLeftRight++;
								if (currentRotationLeftRight > rotationLeftRightValues.Length - 1) {
									currentRotationLeftRight = 0;
								}
								finalRotation = Quaternion.Euler (rotationUpDownValues [currentRotationUpDown], rotationLeftRightValues[currentRotationLeftRight], 0f);
								if (swipeEventDelegate != null) {
									swipeEventDelegate ("RIGHT");
								}
							} else {
								currentRotationLeftRight--;
								if (currentRotationLeftRight < 0) {
									currentRotationLeftRight = rotationLeftRightValues.Length - 1;
								}
								finalRotation = Quaternion.Euler (rotationUpDownValues [currentRotationUpDown], rotationLeftRightValues[currentRotationLeftRight], 0f);
								if (swipeEventDelegate != null) {
									swipeEventDelegate ("LEFT");
								}
							}
						}

						if (swipeDirection.y != 0) {
							if (swipeDirection.y > 0) {
								// Pitch is clamped rather than wrapped, yet the delegate below
								// still fires at the limit with the unchanged pitch angle.
								if (currentRotationUpDown < rotationUpDownValues.Length - 1) {
									currentRotationUpDown++;
									finalRotation = Quaternion.Euler (rotationUpDownValues [currentRotationUpDown], rotationLeftRightValues[currentRotationLeftRight], 0f);
									cameraViewText.text = cameraViewValues [currentRotationUpDown];
								}
								if (swipeEventDelegate != null) {
									swipeEventDelegate ("UP", rotationUpDownValues [currentRotationUpDown]);
								}
							} else {
								if (currentRotationUpDown > 0) {
									currentRotationUpDown--;
									finalRotation = Quaternion.Euler (rotationUpDownValues [currentRotationUpDown], rotationLeftRightValues[currentRotationLeftRight], 0f);
									cameraViewText.text = cameraViewValues [currentRotationUpDown];
								}
								if (swipeEventDelegate != null) {
									swipeEventDelegate ("DOWN", rotationUpDownValues [currentRotationUpDown]);
								}
							}
						}							

					}					
					break;
				}
			}
		}

		Quaternion initialRotation = transform.rotation;
		// Lerping by deltaTime * 5 covers a fraction of the remaining turn each frame, about 8% at
		// 60 fps, so the turn slows as it nears the target.
		Quaternion nextRotation = Quaternion.Lerp (initialRotation, finalRotation, Time.deltaTime * 5f);
		transform.rotation = nextRotation;
	}

	public void DelayedEnableSwipe() {
		// Invoke finds EnableSwipe by its name, so renaming that method stops this re-enable
		// without a compile error.
		Invoke ("EnableSwipe", 0.5f);
	}

	public void DisableSwipe() {
		enableSwipe = false;
	}

	public void EnableSwipe() {
		enableSwipe = true;
	}

	public void ZoomSliderChangedValue(float value) {
		// Maps the slider value onto the distance range; for example, min 10, max 30 and value 0.5
		// give z = 20 * 0.5 + 10 = 20. Awake starts at this midpoint.
		int cameraDistance = maxCameraDistance - minCameraDistance;
		cameraHandler.localPosition = new Vector3 (0f, 0f, cameraDistance * value + minCameraDistance);
	}

}
