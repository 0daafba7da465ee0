/*
 * Acts as a shield on a block whose rules reject the current hammer. Its collider switches on
 * after a short delay, it absorbs the hammer's hit and plays a shake animation, and the animation
 * event DestroyBarrier then returns the block to normal play.
 */
using UnityEngine;

public class Barrier : MonoBehaviour {

	private float activateColliderTimer;
	private bool finishedColliderActivation;

	void Update()
	{
		// The BoxCollider turns on only after about 0.3 seconds of accumulated frame time, so it
		// does not react at the moment the barrier is created.
		if (!finishedColliderActivation) {
			if (activateColliderTimer < 0.3f) {
				activateColliderTimer += Time.deltaTime;
			} else {
				this.GetComponent<BoxCollider> ().enabled = true;
				finishedColliderActivation = true;
			}
		}
	}

	void OnTriggerEnter(Collider collision)
	{
		// The collider's parent must be tagged Hammer. The hammer is frozen, removed after 0.5 s
		// and consumed, and this collider is disabled so one hammer triggers the barrier only
		// once.
		if (collision.transform.parent.tag == "Hammer") {
			this.GetComponent<MeshRenderer> ().enabled = true;
            this.GetComponent<Animator> ().Play("BarrierShakeAnimation");
			collision.transform.gameObject.GetComponent<Animator> ().speed = 0f;
			Destroy (collision.transform.parent.gameObject, 0.5f);
			HammerManager.INSTANCE.ConsumeHammer ();
			this.GetComponent<Collider> ().enabled = false;
			this.GetComponent<AudioSource> ().Play ();
		}
	}

	// called when Barrier Shake Animation is finished
	public void DestroyBarrier()
	{
		// The Block sits two levels up. Its flags are reset so it can be attacked again, and
		// selection is re-enabled before the barrier's parent object is removed.
		this.transform.parent.parent.GetComponent<Block> ().isBeingDestroyed = false;
		this.transform.parent.parent.GetComponent<Block> ().canBeAttacked = true;
		PlayerControlManager.INSTANCE.blockSelectionEnabled = true;
		Destroy (this.transform.parent.gameObject);
	}
}
