using UnityEngine;

public class SliderController : MonoBehaviour {

	// Use this for initialization
	void Start () {        
        // The Animator is fetched into a local and not used further.
        Animator anim = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
