using UnityEngine;

public class MenuCameraAnimationScript : MonoBehaviour {

    /// <summary>
    /// Each Show method runs from an animation event, once the menu camera reaches its position.
    /// </summary>
    public Animator chapterMenuAnimator, blockpediaMenuAnimator, hammerpediaMenuAnimator;


    /* Triggers an event in the menu camera animation script to show UI elements.
       
       Displays the chapter select UI after the menu camera reaches the appropriate position.
    */
    public void ShowChapterSelectUI() {
        // The chapter menu is activated rather than played, so its animator starts from its
        // default state.
        chapterMenuAnimator.gameObject.SetActive(true);
    }


    /* Triggers an event in the menu camera animation 
     * Displays the Blockpedia UI after the menu camera reaches the desired position
    */
    public void ShowBlockpediaSelectUI() {
        blockpediaMenuAnimator.Play("BlockpediaFadeInAnimation");
    }


    /* Triggers an event in the menu camera animation 
     * Displays the Hammerpedia UI after the menu camera reaches the desired position
    */
    public void ShowHammerpediaSelectUI() {
        hammerpediaMenuAnimator.Play("HammerpediaFadeInAnimation");
    }
}
