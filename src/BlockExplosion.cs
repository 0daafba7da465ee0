/*
 * Creates the fragment burst spawned by Block.Explode. Awake pushes every child rigidbody outward
 * from a point just below the centre and removes fragments and the whole object after 3 s. Half a
 * second in, Update turns fragment screen positions into at most 20 mini-star UI elements under
 * MiniStarEffectContainer. The block calls ChangeBlocksMaterial right after instantiation to paint
 * the fragments.
 */
using UnityEngine;

public class BlockExplosion : MonoBehaviour {

    #region members

    public float radius = 5.0F;
    public float power = 10.0F;
    public float upwardModifier = 5F;
    public float positionModifier = 0.5f;
    public GameObject miniStar;
    public bool spawnMiniStar = true;
    /// <summary>
    /// Found by name in Awake; spawning stars needs this object in the scene.
    /// </summary>
    private GameObject miniStarContainer;
    #endregion

    #region helper members
    /// <summary>
    /// Frame time accumulates until 0.5 s before stars spawn; miniStarSpawned makes the spawn
    /// happen once.
    /// </summary>
    private float showMiniStarTimer;
    private bool miniStarSpawned;

    #endregion

    void Awake() {
        miniStarContainer = GameObject.Find("MiniStarEffectContainer");
        Rigidbody[] rigidbodies = this.transform.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody rigidbody in rigidbodies) {
            // The origin is lowered by positionModifier, so it sits below the fragments and pushes
            // them upward as well as out.
            Vector3 position = this.transform.position - new Vector3(0, this.positionModifier,0);
            rigidbody.AddExplosionForce(this.power, position, this.radius, this.upwardModifier);
            Destroy(rigidbody.gameObject, 3f);
        }
        Destroy(this.gameObject, 3f);
    }

    void Update() {
        if (spawnMiniStar && !miniStarSpawned) {
            if(this.showMiniStarTimer < 0.5f) {
                this.showMiniStarTimer += Time.deltaTime;
            }
            else {
                GameObject spawnedMiniStar;
                // The count starts at 1 and the limit is checked after each spawn, so the 20th
                // star hits the break and no more than 20 appear.
                int miniStarCount = 1;
                Vector3 miniStarPositionOffset;
                Vector3 originalPosition;
                Rigidbody[] rigidbodies = this.transform.GetComponentsInChildren<Rigidbody>();
                float randomX;
                float randomY;
                float resizeValue;

                foreach (Rigidbody rigidbody in rigidbodies) {
                    // The screen-space pixel position is used directly as anchoredPosition; its z
                    // depth is dropped on assignment.
                    originalPosition = Camera.main.WorldToScreenPoint(rigidbody.position);
                    // Each star is offset randomly by up to 7% of the screen size each way, e.g.
                    // ±134.4 px horizontally on a 1920-wide screen.
                    randomX = Random.Range(-(Screen.width * 0.07f), Screen.width * 0.07f);
                    randomY = Random.Range(-(Screen.height * 0.07f), Screen.height * 0.07f);
                    miniStarPositionOffset = new Vector2(randomX, randomY);
                    spawnedMiniStar = Instantiate(this.miniStar, this.miniStarContainer.transform);
                    spawnedMiniStar.GetComponent<RectTransform>().anchoredPosition = originalPosition + miniStarPositionOffset;
                    // Stars are squares sized at 5% of the screen height, e.g. 54 px at a height
                    // of 1080.
                    resizeValue = Screen.height * 0.05f;
                    spawnedMiniStar.GetComponent<RectTransform>().sizeDelta = new Vector2(resizeValue, resizeValue);
                    if (miniStarCount >= 20) {
                        break;
                    }
                    miniStarCount++;
                }
                this.miniStarSpawned = true;
            }
        }
    }


    /* Change the color of every fragment
     * Since the material is being instantiated at runtime, changing the material's shader does not work
     * so we manually iterate over every fragment setting its material shader to Mobile/Diffuse
     * 
     * Parameters:
     *  material of type <Material> - cube fragments material color to copy
     */
    public void ChangeBlocksMaterial(Material mat) {
        // The shader is changed on the passed material object itself, not on a copy.
        mat.shader = Shader.Find("Mobile/Diffuse");

        foreach (Transform child in this.gameObject.transform) {
            // In each fragment, the first material whose name lacks "Fracture" is replaced;
            // materials named with "Fracture" are kept.
            Material[] mats = child.GetComponent<MeshRenderer>().sharedMaterials;
            for (int ndx = 0; ndx < mats.Length; ndx++) {
                if (!mats[ndx].name.Contains("Fracture"))
                {
                    mats[ndx] = mat;
                    break;
                }
            }
            // Assigning .materials gives each fragment renderer its own copies.
            child.GetComponent<MeshRenderer>().materials = mats;
        }
    }
}
