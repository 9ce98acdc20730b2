/*
 * Fills the winner tab of the leaderboard dialog and handles its claim button. Start reads the
 * user's claim info from the leaderboard manager and sets the button caption. HandleClick uses
 * that same cached info, so Start must run before the button is clicked. LoadWinnerInfo is called
 * separately to show the first winner's name, score and picture.
 */
using UnityEngine;

public class LeaderboardWinnerTabController : MonoBehaviour
{
    public UILabel name;
    public UILabel gamesWon;
    public UILabel regionalRankTitle;
    public UILabel buttonText;
    public UITexture pic;
    public UIButton claimButton;

    private LeaderboardManager.LeaderboardEntry winnerData;
    private LeaderboardManager.LeaderboardClaimImfo claimInfo;

    private void Start()
    {
        claimInfo = LeaderboardManager.Instance.userClaimInfo;
        UIEventListener.Get(claimButton.gameObject).onClick += HandleClick;
        regionalRankTitle.text = "Global Rank";
        if (claimInfo.prize.isCash) {
            buttonText.text = claimInfo.prize.text;
        } else {
            LevelData levelData = GameManager.Instance.GetLevelData(GameManager.Instance.GetUser().level);
            // A non-cash prize is a multiplier of the level's maximum daily bonus. A bonus of
            // 10000 with a prize value of 2.5 gives 25000, and the cast to long drops any
            // fraction.
            long claimAmount = (long)(levelData.maxDailyBonus * claimInfo.prize.prize);
            string claimAmountString = Util.GetAbbreviatedValueForAmount(claimAmount, 5, true, true);
            // The runtime flag supplies a format string whose {0} receives the abbreviated amount.
            string templateText = RuntimeManager.Instance.GetFlag("lb_cl_txt").ToString();
            buttonText.text = string.Format(templateText, claimAmountString);
        }
    }

    private void HandleClick(GameObject go)
    {
        StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(), "leaderboard", "global", "claim", "take_prize", (long)claimInfo.globalRank);
        // A cash prize opens a further claim dialog, while any other prize is claimed directly
        // with empty arguments. The parent dialog closes in both cases.
        if (claimInfo.prize.isCash) {
            LeaderboardManager.Instance.CreateClaimDialog();
        } else {
            LeaderboardManager.Instance.Claim(string.Empty, string.Empty);
        }
        LeaderBoardDialogBehavior lbPopup = base.gameObject.GetComponentInParent<LeaderBoardDialogBehavior>();
        if (lbPopup != null) {
            lbPopup.ClosePopup();
        }
    }

    public void LoadWinnerInfo()
    {
        // Throws if the winners list is empty.
        winnerData = LeaderboardManager.Instance.Winners[0];
        name.text = winnerData.name;
        gamesWon.text = ":" + winnerData.score;
        StartCoroutine(CommonBehavior.Instance.LoadPicToUITexure(winnerData.pic, pic));
    }
}
