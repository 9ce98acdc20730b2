/*
 * A MonoBehaviour whose Start is empty, so attaching it adds no behavior.
 */
using UnityEngine;

public class MufliDialogueBehavior : MonoBehaviour {
	void Start () {
	
	}
}
