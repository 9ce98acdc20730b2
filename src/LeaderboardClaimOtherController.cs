using UnityEngine;
/*Class used when the keys to collect is N-1 where N is number of users in the leaderboard.
In this the player will not see his own name in the leaderboard. He is not the winner and if
has won any prize, this class is facilitating similar. */
public class LeaderboardClaimOtherController : MonoBehaviour
{
	#region parameters
	public UILabel winnerName;			
	public UILabel winnerChips;			

	public UILabel gamesWon;			
	public UILabel buddiesRank;			
	public UILabel regionalRank;		
	public UILabel regionalRankTitle;	
	public UILabel buttonText;			

	public UITexture pic;				

	public UIButton claimButton;		

	private LeaderboardManager.LeaderboardClaimImfo claimInfo;		
	private LeaderboardManager.LeaderboardEntry winnerData;			

	#endregion
	
	// Use this for initialization
	void Start()
	{
		UIEventListener.Get(claimButton.gameObject).onClick += HandleClick;
		regionalRankTitle.text = "Global Rank";
	}
	
	void HandleClick(GameObject go)
	{
		// Claims are logged with the global rank before the prize is taken.
		StatsManager.Instance.StartLogSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName(), "leaderboard", "global", "claim", "take_prize", (long)claimInfo.globalRank, 0, 0, 0);
		
		// if cash prize redirect to payment info page else claim directly the prize
		if(claimInfo.prize.isCash)
		{
			LeaderboardManager.Instance.CreateClaimDialog();
		}
		else
		{
			LeaderboardManager.Instance.Claim(string.Empty, string.Empty);
		}
		
		LeaderBoardDialogBehavior pbd = gameObject.GetComponentInParent<LeaderBoardDialogBehavior>();
		
		if(pbd != null)
		{
			pbd.ClosePopup();
		}
	}
	
	public void LoadClaimOtherInfo()
	{
		// The first Winners entry is shown as the winner, so the list must hold at least one entry
		// when claim mode opens.
		winnerData = LeaderboardManager.Instance.Winners[0];
		claimInfo = LeaderboardManager.Instance.userClaimInfo;
		LoadClaimOtherWinnerInfo();
		LoadClaimOtherPersonalInfo();
	}
	
	/*The winner of the prize the chips and scores for the runner ups are loaded */
	void LoadClaimOtherWinnerInfo()
	{
		winnerName.text = winnerData.name;
		LevelData lData = GameManager.Instance.GetLevelData(GameManager.Instance.GetUser().level);
		double totalChipAmount = lData.maxDailyBonus * LeaderboardManager.Instance.Prizes[0].prize;
		
        winnerChips.text =  winnerData.score.ToString() + " Games Won";
        
		StartCoroutine(CommonBehavior.Instance.LoadPicToUITexure(winnerData.pic,pic,0));
	}
	
	/*The user info is populated in this function after getting relevant data from leaderboard manager singleton */
    void LoadClaimOtherPersonalInfo()
	{
		gamesWon.text = ":" + claimInfo.score.ToString();
		buddiesRank.text = ":" + claimInfo.friendsRank.ToString();
		regionalRank.text = ":" + claimInfo.globalRank.ToString();
		
		if(claimInfo.prize.isCash)
		{
			buttonText.text = claimInfo.prize.text;
		}
		else
		{
			LevelData lData = GameManager.Instance.GetLevelData(GameManager.Instance.GetUser().level);
			// Chip prizes are sized from the current level's maximum daily bonus, as on the prize
			// labels, and shown through a server-provided format string that must contain {0}.
			double totalChipAmount = lData.maxDailyBonus * claimInfo.prize.prize;
			string chips = Util.GetAbbreviatedValueForAmount(totalChipAmount, 5, true, true);
			string messageFormat = RuntimeManager.Instance.GetFlag("lb_cl_txt").ToString();
			
			buttonText.text =  string.Format(messageFormat, chips);
		}
	}
}
