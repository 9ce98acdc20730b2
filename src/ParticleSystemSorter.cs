/*
 * Puts this object's particle renderer on the Game sorting layer once, at Start.
 */
using UnityEngine;

public class ParticleSystemSorter : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		ParticleSystem particleSystem = this.GetComponent<ParticleSystem>();
		particleSystem.GetComponent<Renderer>().sortingLayerName = "Game";
	}
}
