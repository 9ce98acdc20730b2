using UnityEngine;

public class ShakeController : MonoBehaviour {

	//In this case you can use a Vector3 because we need all 3 values(x, y, z)
	private Vector3 originPosition;
	private Quaternion originRotation;
	private float shakeDecay;
	private float shakeIntensity;
	private GameObject go;
	private bool reAdjustTransform;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Update assumes Shake has already set go. A zero intensity before then skips both
		// branches, so go is never touched.
		if(shakeIntensity > 0){
			//The trick is that we move the object, around it's original position, by using random.insideUnitsphere with our shake intensity
        	go.transform.position = originPosition + Random.insideUnitSphere * shakeIntensity;
       
			//The same goes with rotation. And notice that I multiplied the value by 0.2, because we want to reduce the rotation amount
       		go.transform.rotation = new Quaternion(originRotation.x + Random.Range(-shakeIntensity,shakeIntensity) * .2f,
                                    originRotation.y + Random.Range(-shakeIntensity,shakeIntensity) * .2f,
                                    originRotation.z + Random.Range(-shakeIntensity,shakeIntensity) * .2f,
                                    originRotation.w + Random.Range(-shakeIntensity,shakeIntensity) * .2f);
         	
			// Decay is subtracted per frame, not per second, so the shake's length depends on
			// frame rate.
			shakeIntensity -= shakeDecay;
			reAdjustTransform = true;
		}

		// Once intensity reaches zero after any shaking, the object snaps back to its saved pose
		// and the component removes itself. A shake is single-use.
		if(shakeIntensity <= 0 && reAdjustTransform){
			go.transform.position = originPosition;
			go.transform.rotation = originRotation;
			RemoveComponent();
		}
	}

	/// <summary>
	/// Shake always resets intensity and decay, but the resting position and rotation are captured
	/// only on the first call. Later calls keep shaking around that first pose, not the current
	/// one. With the defaults, 0.015 minus 0.005 per frame runs out after 3 frames.
	/// </summary>
	public void Shake( float shake_intensity = 0.015f, float shake_decay = 0.005f){
		if(go == null){
			go = this.gameObject;
			originPosition = go.transform.position;
			originRotation = go.transform.rotation;
		}
		shakeIntensity = shake_intensity;
		shakeDecay = shake_decay;
	}

	void RemoveComponent(){
		Destroy(this);
	}
}
