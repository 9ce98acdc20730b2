/*
 * Shakes the object tagged MainCamera around the position and rotation it had when Shake ran.
 * Update does nothing until the intensity is above zero, and it needs Shake to have found the
 * camera first.
 */
using UnityEngine;


public class CameraShake : MonoBehaviour {

	private Vector3 originPosition;
	private Quaternion originRotation;
	public float shake_decay;
	public float shake_intensity;
	GameObject cam;
	
	void Update ()
	{	
		if (shake_intensity > 0){
			cam.transform.position = originPosition + Random.insideUnitSphere * shake_intensity;
			cam.transform.rotation = new Quaternion(
				originRotation.x + Random.Range (-shake_intensity,shake_intensity) * .2f,
				originRotation.y + Random.Range (-shake_intensity,shake_intensity) * .2f,
				originRotation.z + Random.Range (-shake_intensity,shake_intensity) * .2f,
				originRotation.w + Random.Range (-shake_intensity,shake_intensity) * .2f);
			// With 0.3 and a decay of 0.002, the shake lasts about 150 frames.
			shake_intensity -= shake_decay;
		}
	}
	
	public void Shake(){
		cam = GameObject.FindGameObjectWithTag("MainCamera");
		originPosition = cam.transform.position;
		originRotation = cam.transform.rotation;
		shake_intensity = .3f;
		shake_decay = 0.002f;
	}
}
