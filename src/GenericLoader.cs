using UnityEngine;
using DG.Tweening;

/// <summary>
/// Generic UI loader that is engaged for UI events that require if the application has to loading time to process.
/// Can be engages over all scenes (to display in the top scene root)
/// </summary>
public class GenericLoader : MonoBehaviour 
{

	public Sequence mRotationSeq;
	public float mAngleIncreaseFactor = 45f;
	public float mDelayFactor = 0.1f;


	#region Native Unity Interface
	void OnEnable()
	{
		// A new sequence each enable; OnDisable kills it and resets rotation so the next show
		// starts upright.
		mRotationSeq = DG.Tweening.DOTween.Sequence();
		StartLoader();
	}
	void OnDisable()
	{
		mRotationSeq.Kill(false);
		transform.localRotation = Quaternion.identity;
	}
	#endregion

	private void StartLoader()
	{
		Debug.LogError("LOADER TWEEN STARTED");

		mRotationSeq = DOTween.Sequence();


		// Zero-duration step with a 0.1 s delay, looped forever incrementally: each loop adds
		// another -45 degrees, a full turn every 8 steps.
		mRotationSeq.Append(transform.DOLocalRotate(new Vector3(0,0,-mAngleIncreaseFactor), 0, RotateMode.FastBeyond360).SetEase(Ease.Flash))
			.SetDelay(mDelayFactor)
			.SetLoops(-1,LoopType.Incremental);
	}

}
