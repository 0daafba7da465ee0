/*
 * Explodes the Block on any collider tagged Blocks that enters this trigger, looking in the
 * collider and its children.
 */
using UnityEngine;


public class BlockDestroyer : MonoBehaviour {

	void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Blocks")
		{
			other.GetComponentInChildren<Block> ().Explode ();
		}
	}
}
