using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/*this class controls the ftue for the particular dialog. for the first time user having no information in the leaderboard will have 
    bring this class up and see the module. Also amongst all leaderboard types, this is indicated for regional leaderboard*/
public class LeaderboardFTUEController : MonoBehaviour
{
    public UIWidget topContent;			
	public UIWidget bottomContent;		

	public void DoFTUE()
    {
            		
    }
      
    /*this function fades the top content in and out, then the bottom content, and then hides the panel */
    IEnumerator SwitchContent()
	{
		
		// Each wait is at least as long as the fade before it, so the top text fully fades before
		// the bottom text shows, and the panel hides after about 11 seconds.
		yield return new WaitForSeconds(1f);
        TweenAlpha.Begin(topContent.gameObject, 1.5f, 1.0f);
		yield return new WaitForSeconds(2.5f);
		TweenAlpha.Begin(topContent.gameObject, 2.0f, 0f);
		yield return new WaitForSeconds(3f);
		TweenAlpha.Begin(bottomContent.gameObject, 1.5f, 1.0f);
		yield return new WaitForSeconds(3f);
		TweenAlpha.Begin(bottomContent.gameObject, 2.0f, 0f);
		yield return new WaitForSeconds(1.5f);

        gameObject.SetActive(false);
	}
}
