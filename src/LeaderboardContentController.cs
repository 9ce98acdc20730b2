using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*LeaderboardContentController dynamically instantiated on the runtime and the values are overridden based on the 
    leaderboard mode. For claim mode the player himself does not need to be added.  */
public class LeaderboardContentController : MonoBehaviour
{
    #region parameters
    public UILabel name;			
	public UILabel nameChipTab;		
	public UILabel score;			
	public UILabel scoreChipTab;	
	public UILabel rank;			
	public UILabel progressedLabel;	

	public UISprite highlight;		

	public UITexture pic;			

	public UIWidget rankProgressContainer;	
	public UIWidget chipTabContainer;		
	public UIWidget normalTabContainer;		
	
	private Color textGreen = new Color(0, 1.0f, 0, 1.0f);	
	private Color textRed = new Color(1.0f, 0, 0, 1.0f);	
	#endregion
	
    /*This function populates the values and based on chip mode show value in required unit form and loads the picture 
    from its url */
    public void LoadContent(string pName, double pScore, ulong pRank, string picURL, string containerName)
	{

		// Chip rows are detected by "chips" in the container name, so only the chips container
		// prefab may have that in its name.
		if(containerName.Contains("chips"))
		{
			chipTabContainer.gameObject.SetActive(true);
			normalTabContainer.gameObject.SetActive(false);
			
			scoreChipTab.text = Util.GetAbbreviatedValueForAmount(pScore, 5, true, true);

			nameChipTab.text = pName;

        }
		else
		{
			chipTabContainer.gameObject.SetActive(false);
			normalTabContainer.gameObject.SetActive(true);
			
			name.text = pName;
			score.text = pScore.ToString();
		}
		

        rank.text = pRank.ToString();

        StartCoroutine(CommonBehavior.Instance.LoadPicToUITexure(picURL, pic));
    }

    /*Function to indicate how much is the shift in rank in a particular user rank change, indicates no of places the player has moved up or down */
    public void EnableRankProgress(ulong newRank, ulong currentRank)
    {
        // A previous rank of zero means no known earlier rank, so no movement is shown.
        if (currentRank == 0)
            return;
        
        rankProgressContainer.gameObject.SetActive(true);
        
        // A higher number is a worse rank, so going from 3 to 7 reads "Moved down 4 places".
        if (newRank > currentRank)
        {
            progressedLabel.color = textRed;
            progressedLabel.text = "Moved down ";
            AppendPlacesText(newRank , currentRank); 
            StartCoroutine(StartBlink());
        }
        else if (currentRank > newRank)
        {
            
            progressedLabel.color = textGreen;
            progressedLabel.text = "Moved up ";
            AppendPlacesText(currentRank, newRank); 
            StartCoroutine(StartBlink());
        }
        else
        {
            rankProgressContainer.gameObject.SetActive(false);
        }
    }
    
    /*This function appends the number of places moved to the progress label */
    private void AppendPlacesText(ulong higherRank, ulong lowerRank)
    {
        // Always called with the larger rank first, so the unsigned subtraction cannot wrap.
        if (higherRank - lowerRank == 1)
        {
            progressedLabel.text = progressedLabel.text + "1 place";
        }
        else
        {
            progressedLabel.text = progressedLabel.text + (higherRank - lowerRank) + " places";
        }
    }

    /*This function keeps on switching the blink animation. Blink indicates to appear and disappear within fraction of second */
    IEnumerator StartBlink()
    {
        // The blink runs until the row is destroyed or disabled, one second on and one second off.
        while (true)
        {
            rankProgressContainer.gameObject.SetActive(true);
            yield return new WaitForSeconds(1);
            rankProgressContainer.gameObject.SetActive(false);
            yield return new WaitForSeconds(1);
            
        }
        
    }

}
