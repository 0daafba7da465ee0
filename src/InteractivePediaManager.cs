/*
 * Lets a tap on a block model seen through GUICamera burst that model into pieces. A single touch
 * counts as a tap only when it ends at the exact screen position where it began. The hit object
 * must be tagged Blocks, and the explosion prefab comes from the block at GameMenuManager's
 * selected index rather than from the hit object.
 */
using UnityEngine;
public class InteractivePediaManager : MonoBehaviour {
    public Camera GUICamera;
    public RectTransform blockModelPanel;
    /// <summary>
    /// Update ignores all touches unless this is set.
    /// </summary>
    public bool enableControl;
    private Vector2 initialTouchPos;
    private void Update() {
        var touchCount = Input.touchCount;
        if (enableControl && touchCount == 1) {
            var touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began) {
                initialTouchPos = touch.position;
            } else if (touch.phase == TouchPhase.Ended) {
                // Exact equality means any drag, even by one pixel, is not treated as a tap.
                if (initialTouchPos == touch.position) {
                    var ray = GUICamera.ScreenPointToRay(Input.GetTouch(0).position);
                    if (Physics.Raycast(ray, out var hit)) {
                        if (hit.collider.gameObject.tag.Equals("Blocks")) {
                            var selectedIndex = GameMenuManager.INSTANCE.selectedPediaIndex;
                            if (GameMenuManager.INSTANCE.blocksCollection[selectedIndex].GetComponentInChildren<Block>() != null) {
                                var blockExplosion = GameMenuManager.INSTANCE.blocksCollection[selectedIndex].GetComponentInChildren<Block>().blockExplosion;
                                // The explosion is disabled while its settings are applied: no
                                // mini stars, power 20, no upward or position offset, and scale
                                // 150. It is then placed at the hit block's position and rotation,
                                // enabled, and given the hit block's material.
                                var cubeExplosion = Instantiate(blockExplosion, blockModelPanel);
                                cubeExplosion.SetActive(false);
                                cubeExplosion.GetComponent<BlockExplosion>().spawnMiniStar = false;
                                cubeExplosion.GetComponent<BlockExplosion>().power = 20f;
                                cubeExplosion.GetComponent<BlockExplosion>().upwardModifier = 0.0f;
                                cubeExplosion.GetComponent<BlockExplosion>().positionModifier = 0.0f;
                                cubeExplosion.transform.localScale = new Vector3(150f, 150f, 150f);
                                cubeExplosion.transform.position = hit.collider.transform.position;
                                cubeExplosion.transform.rotation = hit.collider.transform.rotation;
                                cubeExplosion.SetActive(true);
                                cubeExplosion.GetComponent<BlockExplosion>().ChangeBlocksMaterial(hit.collider.gameObject.GetComponent<MeshRenderer>().material);
                                cubeExplosion.SetActive(true);
                                hit.collider.gameObject.SetActive(false);
                                hit.collider.gameObject.SetActive(true);
                            }
                        }
                    }
                }
            }
        }
    }
}
