/*
 * Shows the table pot as a label that counts up to each new amount and a stack of chip sprites.
 * The chips fade in as the pot grows and fade out when the pot is won or reset. Awake finds the
 * label, its container and the chip stack by child name, then hides every chip. UpdateChips waits,
 * tweens the amount through the mCurrentPotValue property, whose getter and setter show or hide
 * the label, then reveals chips in index order by the current pot's share of the total.
 * StartWinAnimation and Reset both run DisablePotOnTable, which fades the chips back down and
 * zeroes the counters.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;


public class PotHandler : MonoBehaviour 
{

	public UILabel mPotAmountText;
	public GameObject mPotAmountContainer;

	public List<UISprite> mChipsContainer = new List<UISprite>();

	/// <summary>
	/// Index of the next chip to fade in; every chip below it is shown.
	/// </summary>
	public int mCurrentPotIndex;
	/// <summary>
	/// Target chip position from the last update, compared against each new target.
	/// </summary>
	public float mCurrentPercentile;

	private float mPotIncrementPercent = 1.0f;

	private Coroutine mDisablePotRoutine;


	public float mCurrentPotValue_;
	public float mCurrentPotValue 
	{
		get
		{
			// DOTween reads the value through this getter, so reading a positive value also
			// re-shows the label.
			if (mCurrentPotValue_ > 0)
			{
				mPotAmountContainer.SetActive (true);
				mPotAmountText.gameObject.SetActive (true);
			}

			return mCurrentPotValue_;
		}

		set {
			mCurrentPotValue_ = value;

			// Setting zero hides the label, as DisablePotOnTable does at its end.
			if(mCurrentPotValue_ == 0)
			{
				mPotAmountContainer.SetActive (false);
				mPotAmountText.gameObject.SetActive (false);
			}
		}
	}

	void Awake()
	{
		SetReferences ();

		SetChipsAlpha (0);
		// Removes the first Animation found on this object or its children, after SetReferences
		// has already removed the chip stack's own.
		Destroy (GetComponentInChildren<Animation> ());
	}

	void SetChipsAlpha(float alpha)
	{
		// Fades every chip with duration 0, hiding the whole stack at once.
		for (int i = this.mChipsContainer.Count -1; i>=0; i--) 
		{
			Util.UIRectFade (this.mChipsContainer [i], 0, alpha);
		} 
	}

    void SetReferences()
    {
		List<GameObject> list_potElementsRef = new List<GameObject> ();
		// The lookup order sets the indices used below: 0 is the label, 1 the container, 2 the
		// chip stack.
		list_potElementsRef = gameObject.FindGameObjectsInChildren (new string[]{
			"PotAmountText",
			"PotTextContainer", 
			"chips_stack"
			});

		if(list_potElementsRef != null)
		{
			this.mPotAmountText = list_potElementsRef[0].GetComponent<UILabel>();

			this.mPotAmountContainer = list_potElementsRef[1];

			// Each child of the chip stack becomes a chip slot, in child order, and that order is
			// the fill order.
			List<UISprite> list_chipsRef = list_potElementsRef [2]
				.GetAllChildren()
				.Select (x => x.GetComponent<UISprite> ())
					.ToList ();

			list_potElementsRef [2].SetActive (true);

			var animation = list_potElementsRef [2].GetComponent<Animation>();
			if (animation != null) Destroy(animation);

			this.mChipsContainer.Clear ();
			this.mChipsContainer.AddRange (list_chipsRef);
		}
    }

	public void UpdateChips(double currentPot, double totalPot)
	{
		StartCoroutine (UpdateChipsDelay(currentPot, totalPot));
	}

	private IEnumerator UpdateChipsDelay(double currentPot, double totalPot)
	{
		yield return new WaitForSeconds (0.75f);

		if (totalPot <= 0) {
			yield break;
		}

        mPotAmountContainer.gameObject.SetActive (true);

		UpdatePotText ((float)currentPot);

        // Example: 50 in a total of 1000 gives 5. Below 1 the value is raised to 2, since 100 / 50
        // is integer division.
        mPotIncrementPercent = (float)((currentPot / totalPot) * 100);

		if (mPotIncrementPercent < 1) 
		{
			mPotIncrementPercent = 100 / 50;
		}
		
		// Chips grow only when the new pot differs from the stored value.
		if (currentPot != mCurrentPotValue_ ) 
        {
			UpdateChipsOnTableByPercent(this.mPotIncrementPercent);
		}
	}

	private void UpdatePotText(float currentPot)
	{
		// Tweens through the property linearly over one second, so visibility updates via the
		// setter and getter while the label is redrawn at each step.
		DOTween.To (()=> mCurrentPotValue, x=> mCurrentPotValue = x, currentPot, 1).SetEase(Ease.Linear).OnUpdate(()=>
			{
				mPotAmountText.text = Util.GetAbbreviatedValueForAmount(mCurrentPotValue, 5, true, false);
			});
	}


	private void UpdateChipsOnTableByPercent(float percent)
	{
		float calculateIndex = (mChipsContainer.Count - 1f).Fraction (percent);

		// If the new target is not beyond the previous one, the stack still grows by one chip past
		// the current index.
		if (calculateIndex <= mCurrentPercentile) {
			mCurrentPercentile = mCurrentPotIndex + 1;
		}
		else {
			mCurrentPercentile = calculateIndex;
		}
		
		// Each chip fades to full alpha over 0.1 seconds, and the index stops at Count - 1.
		while (mCurrentPotIndex < mCurrentPercentile && mCurrentPotIndex < mChipsContainer.Count - 1) {
			Util.UIRectFade(this.mChipsContainer[this.mCurrentPotIndex],0.1f,1);
			this.mCurrentPotIndex ++;
		}
	}

	private IEnumerator DisablePotOnTable()
	{
		float totalChips = this.mCurrentPotIndex;

		// Spreads about half a second across the shown chips; for example, 20 chips wait 0.025
		// seconds each.
		float timeReq = (.5f / totalChips);

        Debug.LogError ("POT INDEX :: " + totalChips + ", timeReq :: " + timeReq);

		while (this.mCurrentPotIndex >= 0)
		{
			// Only the first 50 steps wait; any chips after that fade out at once.
			if (totalChips - this.mCurrentPotIndex < 50) {
				yield return new WaitForSeconds (timeReq);
			}
			// Fades with duration 0; the loop walks the index down to -1 before the reset below.
			Util.UIRectFade(this.mChipsContainer[this.mCurrentPotIndex],0,0);
			this.mCurrentPotIndex -- ;
		}


		mCurrentPotIndex = 0;
		mCurrentPercentile = 0;
		// Assigned through the setter, so the label and its container hide.
		mCurrentPotValue = 0;
		mPotAmountText.text = "0";
	}

	public void StartWinAnimation(int seatPos)
	{
		// Started by name so Reset can stop it by name.
		StartCoroutine ("DoWinAnimation", seatPos);
	}

	private IEnumerator DoWinAnimation(int seatPos)
	{
		yield return new WaitForSeconds (1.0f); // Time offset

		StartCoroutine (DoChipsFlowAnimation (seatPos));

		// Stored so Reset can stop this fade before starting another.
		mDisablePotRoutine = StartCoroutine(DisablePotOnTable ());

		yield return new WaitForSeconds (0.5f); // Time offset

		DoPotAmountWinAnim (seatPos);
	}

    private void DoPotAmountWinAnim(int seatPos)
    {
		// Finds a chip-flow controller among the children, such as the one DoChipsFlowAnimation
		// added, and stops it before reporting the win for seatPos to the game.
		GetComponentInChildren<ChipFlowAnimController>().StopDoChipsFlowAnimation();
    	GameManager.Instance.GetGame().SendMessageWinAnimationDone(seatPos);
    }

    private IEnumerator DoChipsFlowAnimation(int seatPos)
    {
        string prefabName = "prefabs/Chips_to_balance";
		GameObject prefab = Resources.Load (prefabName) as GameObject;
        // Loads the chips-to-balance prefab from Resources and parents the new instance under the
        // pot.
        GameObject go = NGUITools.AddChild(gameObject,prefab);
        go.transform.parent = gameObject.transform;
    	go.GetComponent<ChipFlowAnimController>().StartDoChipsFlowAnimation(seatPos);
        yield return null;
    }	

    #region Utility Functions

    public void Reset()
    {
        if (mDisablePotRoutine != null)
        {
            // Stops the earlier fade so two fades never walk the same index at once.
            StopCoroutine (mDisablePotRoutine);
        }
        mDisablePotRoutine = StartCoroutine (DisablePotOnTable ());
        StopCoroutine ("DoChipsFlowAnimation");
        StopCoroutine ("DoWinAnimation");
    }

    #endregion
}
