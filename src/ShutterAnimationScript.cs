/*
 * Animation event handler that shows the sprite of the hammer at the front of LevelManager's
 * hammerLevelList; an empty list leaves the current sprite in place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShutterAnimationScript : MonoBehaviour {
	public Image currentHammerImage;

    // called on keyframe of "HammerShutterAnimation"
    public void ShutterChangeHammer()
    {
        List<GameObject> hammerLevelList = LevelManager.INSTANCE.hammerLevelList;
        if(hammerLevelList.Count > 0)
        {
            this.currentHammerImage.sprite = HammerManager.INSTANCE.GetHammerImage(hammerLevelList[0].GetComponentInChildren<Hammer>().hammerName);
        }
    }
}
