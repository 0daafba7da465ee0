/*
 * Makes a Block variant that does not explode when its health reaches 0. Instead it gathers the
 * rigidbodies of blocks within 3 units along and against forceDirection, plus its own, and gives
 * them a velocity kick. FixedUpdate then keeps pushing them each physics step and explodes this
 * block after countdownExplode seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class PullerBlock : Block {

	public float moveForce;
	public float countdownExplode = 1f;
	public Vector3 forceDirection = new Vector3(1,0,0);
	public bool removeConstraints;

	private bool startMovingBlocks;
	/// <summary>
	/// Filled once, when health first reaches 0.
	/// </summary>
	private List<Rigidbody> targets = new List<Rigidbody> ();

	void FixedUpdate() {
		if (this.startMovingBlocks) {
			foreach (Rigidbody target in this.targets) {
				// Targets destroyed since being added compare equal to null and are skipped.
				if (target != null) {
					target.AddForce(this.moveForce * this.forceDirection, ForceMode.Force);
				}
			}

			// Explode destroys this block's parent, which ends the loop.
			this.countdownExplode -= Time.deltaTime;
			if (this.countdownExplode <= 0f) {
				base.Explode ();
			}
		}
	}

	public override void InflictDamage(Hammer hammer) {
        blockHealth -= hammer.hammerDamage;
        if (blockHealth < 0) {
            blockHealth = 0;
        }

        this.isBeingDestroyed = false;
        PlayerControlManager.INSTANCE.blockSelectionEnabled = true;
        BlockStatManager.INSTANCE.UpdateHPBlockStat(this);
        // The damage sound plays on every hit, including the fatal one; there is no hit animation
        // or crack decal.
        this.GetComponent<AudioSource>().PlayOneShot(base.blockDamageEffect);

        // The startMovingBlocks check keeps later hits from collecting targets a second time.
        if (blockHealth <= 0 && !this.startMovingBlocks) {
			RaycastHit[] backwardHits = Physics.RaycastAll (this.transform.position, -this.forceDirection, 3);
			RaycastHit[] frontHits = Physics.RaycastAll (this.transform.position, this.forceDirection, 3);

			for (int ndx = 0; ndx < backwardHits.Length; ndx++) {
				if (backwardHits [ndx].collider.tag == "Blocks") {
					// The rigidbody is taken from the hit block's parent, the same level as this
					// block's own.
					targets.Add (backwardHits [ndx].collider.gameObject.transform.parent.GetComponent<Rigidbody> ());
				}
			}

			for (int ndx = 0; ndx < frontHits.Length; ndx++) {
				if (frontHits [ndx].collider.tag == "Blocks") {
					targets.Add (frontHits [ndx].collider.gameObject.transform.parent.GetComponent<Rigidbody> ());
				}
			}

			Rigidbody thisRB = this.transform.parent.GetComponent<Rigidbody> ();
			targets.Add (thisRB);

			foreach (Rigidbody target in this.targets) {
				// removeConstraints frees all frozen axes so the push can move the blocks freely.
				if (this.removeConstraints) {
					target.constraints = RigidbodyConstraints.None;
				}
				target.AddForce (this.moveForce * this.forceDirection, ForceMode.VelocityChange);
			}

			this.startMovingBlocks = true;
		}
	}

}
