/*
 * After waiting startDelay seconds, sets this rigidbody's velocity to forceDirection again every
 * forceDelay seconds.
 */
using UnityEngine;

public class BlockMover : MonoBehaviour {

	public float startDelay;
	public float forceDelay;
	public Vector3 forceDirection = Vector3.zero;
	
	Vector3 startPosition = Vector3.zero;
	float forceCounter;

	void Start() {
		this.startPosition = transform.position;
	}

	void Update() {
		// startDelay is consumed in place, so it holds the remaining wait. forceCounter starts at
		// 0, so the first push comes right after the delay.
		if (this.startDelay <= 0) {
			if (this.forceCounter <= 0) {
				this.GetComponent<Rigidbody> ().velocity = this.forceDirection;
				this.forceCounter = this.forceDelay;
			} else {
				this.forceCounter -= Time.deltaTime;
			}
		} else {
			this.startDelay -= Time.deltaTime;
		}
	}
}
