/*
 * Spins this object like a loader: every 0.2 seconds it jumps the z rotation by
 * mAngleIncreaseFactor degrees, and each finished step starts the next until StopLoader kills the
 * "Loader" tween.
 */
using UnityEngine;
using DG.Tweening;

public class Test : MonoBehaviour {

	public float mAngleIncreaseFactor = 45f;
	/// <summary>
	/// Static, so every instance shares this angle and a restart continues from the last one.
	/// </summary>
	private static float mAngle = 0;

	public void StartLoader()
	{

		Rotate();

	}

	public void StopLoader()
	{
			DOTween.Kill("Loader");


	}

	void Rotate()
	{
		DOTween.Kill("Loader");

		mAngle -= mAngleIncreaseFactor;

		transform.DORotate(new Vector3(0, 0, mAngle), 0.0f, RotateMode.FastBeyond360).SetDelay(0.2f).SetEase(Ease.Linear).SetId("Loader").OnComplete(() => 
		                                                                                                            {
			Rotate();
		});

	}
}
