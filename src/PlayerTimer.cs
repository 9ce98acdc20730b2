/*
 * Drives a 15-second turn timer. StartTimer shows the sprite, progress bar and background, seeds
 * the fill from seconds already used, and starts StartProgress, which sets the finish time and
 * enables the sparkle. Update then derives the fill from real time left, and one-shot tweens turn
 * it yellow and then red. At red it starts a looping alert sound; it also rotates the sparkle and
 * now and then spawns short-lived tail effects. StopTimer hides everything and resets the flags,
 * so the next StartTimer replays the colour changes and the sound.
 */
using UnityEngine;
using System.Collections;

public class PlayerTimer : MonoBehaviour
{
	public UISprite timerSprite;
	public GameObject runnerParticle;
	public GameObject tail_prefab;
	public UISprite progressBar;
	public UISprite background;
    public GameObject timerSparkle; 
	public float fillStep = 0.0012f;
	private UnityEngine.Color timerGreen = new UnityEngine.Color(0.0f,1.0f,0.0f,0.6f);
	private UnityEngine.Color timerRed = new UnityEngine.Color(1.0f,0,0,0.6f);
	private UnityEngine.Color timerYellow = new UnityEngine.Color(1f,1f,0,0.6f);
	/// <summary>
	/// Roughly one fifteenth, so the startTime seconds map to the share of FILL_TIME already used.
	/// </summary>
	private float fillAmountIn1Second = 0.067f;
	/// <summary>
	/// A fill between 0.45 and 0.7 turns the timer yellow; above 0.7 it turns red.
	/// </summary>
	private float fillAmountThreshHold1 = 0.45f;
	private float fillAmountThreshHold2 = 0.7f;
	private float waitTime = 0.001f;
	private bool alertSoundPlayed = false;
	private bool sparkleComplete = false;
	private float finishTime;
	private float eulerZ;
	private float lastTailTime;
	/// <summary>
	/// Stays true until its tween starts, so each colour change fires once per run; StopTimer sets
	/// both back to true.
	/// </summary>
	private bool yellowTransition = true;
	private bool redTransition = true;
	public const float FILL_TIME = 15f;  // seconds
	private const bool ENABLE_TAIL = true;

	public void StartTimer(float startTime)
	{
		gameObject.transform.gameObject.SetActive (true);


		// Removes a colour tween left from an earlier run so the timer restarts green.
		Destroy (this.gameObject.GetComponent<UITweener> ());

		if(this.timerSparkle!=null)
		{
			this.timerSparkle.SetActive(false);
		}


		timerSprite.color = timerGreen;
		// Example: startTime 3 gives an initial fill of 0.201.
		timerSprite.fillAmount = startTime * fillAmountIn1Second;
		if (progressBar != null) 
		{
			progressBar.gameObject.SetActive(true);
			progressBar.color = timerGreen;
			progressBar.fillAmount = timerSprite.fillAmount;
		}
		if (background != null)
			background.gameObject.SetActive (true);
		StartCoroutine (StartProgress(startTime));
	}

	public void StopTimer(bool isBackground = false)
	{

		Destroy (this.gameObject.GetComponent<UITweener> ());
		gameObject.transform.gameObject.SetActive (false);
		this.StopCoroutine ("StartProgress");
		// Update starts the alert loop by name, so this name-based stop ends it.
		this.StopCoroutine ("PlayTimeAlertSound");
		alertSoundPlayed = false;

        if (this.timerSparkle != null)
		{
			// Resets the sparkle to 0 degrees for the next run.
			this.timerSparkle.transform.eulerAngles = new Vector3 (0.0f, 0.0f, 0.0f);
			this.timerSparkle.SetActive(false);
		}

		timerSprite.gameObject.SetActive (false);
		if (progressBar != null) 
		{
			progressBar.gameObject.SetActive(false);
			Destroy (progressBar.gameObject.GetComponent<UITweener> ());
		}
		if(background != null) 
			background.gameObject.SetActive (false);
		// Lets the next run replay the yellow and red tweens; sparkleComplete keeps Update's
		// sparkle branch off until StartProgress sets it again.
		redTransition = true;
		yellowTransition = true;
		sparkleComplete = false;

	}

	private IEnumerator PlayTimeAlertSound()
	{
		// Plays once a second until stopped by name or until this object is deactivated.
		while (true) {
			SoundManager.Instance.PlaySound("sfx/TimeAlert");
			yield return new WaitForSeconds(1);
		}
	}

	private IEnumerator StartProgress(float startTime)
	{
        if(this.timerSparkle != null)
        {
            this.timerSparkle.SetActive(true);
        }

		// Enables the sparkle and tail branch in Update.
		sparkleComplete = true;
		this.timerSprite.gameObject.SetActive (true);
	
		eulerZ = 0;
		lastTailTime = 0;

		// Example: startTime 3 at real time 100 gives a finish at 112, leaving 12 seconds.
		finishTime = Time.realtimeSinceStartup+FILL_TIME-startTime;
		//Reset alert sound

		yield return new WaitForSeconds(waitTime);
		alertSoundPlayed = false;
		// After the short delay, clears any alert loop still running so a restarted timer begins
		// silent.
		StopCoroutine ("PlayTimeAlertSound");
	}

	private float getEulerAngle()
	{
		return eulerZ;
	}

	private void incrEulerAngle(float step)
	{
		// Lowering eulerZ turns the sparkle by step degrees in the negative z direction.
		eulerZ -= step;
		setEulerAngle (eulerZ);
	}

	private void setEulerAngle(float value)
	{
        if (this.timerSparkle != null)
		    this.timerSparkle.transform.eulerAngles=new Vector3(0,0,value);
	}

	private float diffEulerAngle()
	{
		// The share of FILL_TIME still left, expressed in degrees. Example: 12 of 15 seconds left
		// gives 288, reaching 0 at the finish.
		return (((finishTime-Time.realtimeSinceStartup)/FILL_TIME)*360.0f);
	}

	// Update is called once per frame
	void Update ()
	{
		if ((finishTime > Time.realtimeSinceStartup) && sparkleComplete) {
						float angle = diffEulerAngle ();
						setEulerAngle (angle);
		
						float rand = UnityEngine.Random.Range (0f, 10f);
						// At most one tail every 0.1 seconds, and only on the roughly 3 percent of
						// frames where rand exceeds 9.7.
						if (Time.realtimeSinceStartup - lastTailTime > 0.1 && rand > 9.7f) {
								lastTailTime = Time.realtimeSinceStartup;
								if (tail_prefab != null) {
										GameObject go = Instantiate (tail_prefab, runnerParticle.transform.position, runnerParticle.transform.rotation) as GameObject;
										go.transform.parent = timerSprite.transform;
										go.name = tail_prefab.name;
										go.SetActive (true);
										// The cleanup runs on GameManager, so deactivating this
										// timer object does not stop it.
										GameManager.Instance.StartCoroutine (DestroyAfterSeconds(go, 2.0f));
								}
						}
				}

		// Once the fill reaches 1 this block stops, and the colour and alert stay as they are
		// until StopTimer.
		if (timerSprite.fillAmount < 1f)
		{
			// code to calculate the percentage of fill on the timer.
			float delta = finishTime - Time.realtimeSinceStartup;
			delta /= FILL_TIME;
			// Example: 12 of 15 seconds left gives 1 - 0.8 = 0.2. After the finish time, delta
			// goes negative and the fill passes 1.
			timerSprite.fillAmount = 1-delta;
			if(progressBar != null) 
			{
				progressBar.fillAmount = timerSprite.fillAmount;
			}
			if (timerSprite.fillAmount >= fillAmountThreshHold1 && timerSprite.fillAmount <= fillAmountThreshHold2) {
				if(yellowTransition){
					// Tweens this object's colour over 3 seconds; StartTimer and StopTimer destroy
					// the UITweener this leaves behind.
					TweenColor.Begin (this.gameObject, 3f, timerYellow);
					if (progressBar != null) 
						TweenColor.Begin (this.progressBar.gameObject, 3f, timerYellow);
					yellowTransition = false;
				}
			} else if (timerSprite.fillAmount > fillAmountThreshHold2){
				if(redTransition){
					if(!alertSoundPlayed) {
						//Play alert sound here.
						StartCoroutine("PlayTimeAlertSound");
						alertSoundPlayed = true;
					}
					TweenColor.Begin (this.gameObject, 3f, timerRed);
					if (progressBar != null) 
						TweenColor.Begin (this.progressBar.gameObject, 3f, timerRed);
					redTransition = false;
				}
			}
		}
	}

	private IEnumerator DestroyAfterSeconds(GameObject go, float time)
	{
		yield return new WaitForSeconds (time);
		// The tail may already be gone, for example if it was destroyed along with its parent
		// sprite.
		if(go!=null) 
		{
			go.SetActive(false);
			Destroy(go);
		}
	}
}
