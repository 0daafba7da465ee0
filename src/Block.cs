/*
 * Implements a selectable, damageable block. Selection swaps in an outline shader and spawns a
 * mesh effect that copies the block's mesh. A hammer first calls ValidateHammer, which may place a
 * barrier and mark the block unattackable; InflictDamage then lowers health and either plays hit
 * feedback or explodes the block. Explode spawns fragments with the block's material, destroys the
 * block's parent and decrements the LevelManager block counter text.
 */
using UnityEngine;

public class Block : MonoBehaviour {

    #region Members

	public string blockName = string.Empty;
	public int blockHealth;
    /// <summary>
    /// Copied from blockHealth in Awake, before any damage, and returned by GetOriginalHealth.
    /// </summary>
    private int originalBlockHealth;
	/// <summary>
	/// Names of the hammers allowed to hit this block; an empty array allows every hammer.
	/// </summary>
	public string[] blockRules;
	public bool isSelected;
	public bool canBeAttacked = true;
	public bool isBeingDestroyed;
	public GameObject blockBarrier;
	public GameObject blockExplosion;
	public GameObject lowMeshBlockExplosion;
	public GameObject blockSelectMeshEffect;
	public GameObject blockCracksDecal;
	public Sprite blockStatsImage;
	public AudioClip blockSelectionEffect;
	public AudioClip blockDamageEffect;

	private GameObject currentBlockMeshEffect;
	/// <summary>
	/// Set after the first crack decal so later hits do not stack more decals.
	/// </summary>
	private bool blockCrackApplied;

    #endregion


	void Awake()
	{
		this.originalBlockHealth = this.blockHealth;
	}

    /* This method Highlights the current layer of block/s being selected
     */
    public void HighlightCube() {
        // Reading .material gives this renderer its own material instance, so the shader change
        // affects only this block.
        this.GetComponent<Renderer>().material.shader = Shader.Find("Outlined/Uniform");
        this.GetComponent<Renderer>().material.SetFloat("_OutlineWidth", 0.12f);
        // The effect is parented to the block's parent and takes the block's mesh and rotation, so
        // it outlines the same shape.
        this.currentBlockMeshEffect = Instantiate(this.blockSelectMeshEffect, this.transform.parent);
        this.currentBlockMeshEffect.GetComponent<MeshFilter>().mesh = this.GetComponent<MeshFilter>().mesh;
        this.currentBlockMeshEffect.transform.rotation = this.transform.rotation;
        this.isSelected = true;
        this.GetComponent<AudioSource>().PlayOneShot(this.blockSelectionEffect);
    }


    /* This method removes the current highlight
     */
    public void RemoveHighlightColor() {
        this.GetComponent<Renderer>().material.shader = Shader.Find("Mobile/Diffuse");
        // The null check lets this run on blocks that are not selected, as
        // RemoveAllBlockHighlightColor does for every tagged block.
        if (this.currentBlockMeshEffect != null) {
            Destroy(this.currentBlockMeshEffect);
            this.currentBlockMeshEffect = null;
        }
        this.isSelected = false;
    }


    // Remove all highlight upon selecting a block
    public static void RemoveAllBlockHighlightColor()
    {
        // Each object tagged Blocks is expected to carry a Block component for the call below.
        GameObject[] result = GameObject.FindGameObjectsWithTag("Blocks");
        foreach (GameObject blockGameObject in result)
        {
            blockGameObject.GetComponent<Block>().RemoveHighlightColor();
        }
    }


    /* This method triggers the block explosion
     * This method also destroys
     *  1. Parent block
     *  2. Hammer child block in the parent
     */
    public void Explode() {
        GameObject blockExplosionObject;

        if (LevelManager.INSTANCE.useLowMeshExplosions)
        {
            blockExplosionObject = Instantiate(this.lowMeshBlockExplosion);
        }
        else
        {
            blockExplosionObject = Instantiate(this.blockExplosion);
        }
        
        blockExplosionObject.transform.position = this.transform.position;
        // Fragments receive the block's current material; ChangeBlocksMaterial resets its shader
        // to Mobile/Diffuse, so a highlighted block explodes without its outline.
        blockExplosionObject.GetComponent<BlockExplosion>().ChangeBlocksMaterial(this.GetComponent<Renderer>().material);

        // Destroying the parent removes the block together with everything parented under it.
        Destroy(this.transform.parent.gameObject);
        
        blockExplosionObject.SetActive(true);
        // The block counter lives only as label text: it is parsed, decremented and written back,
        // so "12" becomes "11". The label must hold an integer.
        LevelManager.INSTANCE.blocksQuantity.text = (int.Parse(LevelManager.INSTANCE.blocksQuantity.text) - 1).ToString();
    }


    /* This method Damages the block
     * 
     * Parameters:
     *  hammer of type <Hammer> - hammer used to damage the block
     *          - The damage the block receives varies depending on the hammer used
     */
    public virtual void InflictDamage(Hammer hammer) {
        // Health is clamped at 0: health 3 hit for 5 damage becomes 0 and the block explodes.
        blockHealth -= hammer.hammerDamage;
        if (blockHealth < 0) {
            blockHealth = 0;
        }

        // Selection is re-enabled whether or not the block survives the hit.
        this.isBeingDestroyed = false;
        PlayerControlManager.INSTANCE.blockSelectionEnabled = true;
        BlockStatManager.INSTANCE.UpdateHPBlockStat(this);

        if (blockHealth <= 0) {
            // The root's parent is null, so the hammer is detached to the top of the hierarchy and
            // is not destroyed along with this block's parent.
            GameObject hammerObject = GameObject.FindGameObjectWithTag("Hammer");
            if (hammerObject != null) {
                hammerObject.transform.SetParent(this.transform.root.parent);
            }
            this.Explode();
        }
        else {
            // The hit animation restarts from time 0, so rapid hits replay it from the beginning.
            this.GetComponent<Animator>().Play("BlockHitAnimation", -1, 0f);
            this.GetComponent<AudioSource>().PlayOneShot(this.blockDamageEffect);
            if (!this.blockCrackApplied) {
                Instantiate(this.blockCracksDecal, this.transform.parent);
                this.blockCrackApplied = true;
            }
        }
    }


    /* This method validates the hammer
     * Instantiates a barrier when block rules does not permit the hammer
     */
    public void ValidateHammer(Hammer hammer) {
        // A barrier is added only when the rules are non-empty and the hammer's name is not among
        // them. With rules {"Iron"}, a hammer named "Wood" gets a barrier; empty rules never
        // produce one.
        bool addBarrier = true;
        if (this.blockRules.Length > 0) {
            for (int ndx = 0; ndx < this.blockRules.Length; ndx++) {
                if (this.blockRules[ndx] == hammer.hammerName) {
                    addBarrier = false;
                    break;
                }
            }
        }
        if (addBarrier && this.blockRules.Length != 0) {
            GameObject barrierObject = Instantiate(this.blockBarrier, this.transform);
            // The barrier is tilted 40 degrees from the camera handler's x rotation and follows
            // its y rotation.
            barrierObject.transform.rotation = Quaternion.Euler(CameraControlManager.INSTANCE.cameraHandler.rotation.eulerAngles.x -40, CameraControlManager.INSTANCE.cameraHandler.rotation.eulerAngles.y, 0f);
            this.canBeAttacked = false;
            // On speed break levels, a disallowed hammer ends the game at once.
            if(LevelManager.speedBreakLevel) {
                LevelManager.INSTANCE.GAMEOVER = true;
            }
        }
    }

    public int GetOriginalHealth()
    {
        return this.originalBlockHealth;
    }
}
