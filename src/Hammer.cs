/*
 * Drives one hammer swing. SetHammerOrientation places the hammer's parent over the hit block and
 * parents it there, then SetTargetAndValidate stores the target and lets it add a barrier. On the
 * trigger hit, Attack damages the target, consumes a hammer and removes the hammer's parent after
 * 0.5 s.
 */
using UnityEngine;

public class Hammer : MonoBehaviour {

    public string hammerName = string.Empty;
	public int hammerDamage;
	private Block targetedBlock;
	public string[] blockRules;

	void OnTriggerEnter(Collider collider) {
        // Only a selected, attackable block is struck; a block given a barrier has canBeAttacked
        // false, so the Barrier handles the hit instead.
        if (collider.gameObject.tag == "Blocks" && collider.GetComponent<Block>().isSelected && collider.GetComponent<Block>().canBeAttacked) {
            this.Attack();
            // Disabling the collider and freezing the animator keeps the attack from firing twice.
            this.GetComponent<BoxCollider>().enabled = false;
            this.GetComponent<Animator>().speed = 0f;
        }
	}

    public void SetTargetAndValidate(Block block) {
        this.targetedBlock = block;
        this.targetedBlock.ValidateHammer(this);
    }

    public void SetHammerOrientation(RaycastHit block) {
        // The hammer is tilted 55 degrees from the camera handler's x rotation and placed 0.3
        // units below the block's centre.
        this.transform.parent.rotation = Quaternion.Euler(CameraControlManager.INSTANCE.cameraHandler.rotation.eulerAngles.x - 55, CameraControlManager.INSTANCE.cameraHandler.rotation.eulerAngles.y, 0f);
        this.transform.parent.position = block.collider.gameObject.transform.position - new Vector3(0, 0.3f);
        this.transform.localPosition = this.transform.localPosition - new Vector3(0, -0.3f, 0);
        this.transform.parent.SetParent(block.transform);
    }

    public void Attack() {
        this.targetedBlock.InflictDamage(this);
        HammerManager.INSTANCE.ConsumeHammer();
        Destroy(this.transform.parent.gameObject, 0.5f);
    }
}
