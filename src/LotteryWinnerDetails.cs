/*
 * Fills one previous-winner row: its three labels come from the winner's ln, lp and nm fields, and
 * the picture from its URL.
 */
using UnityEngine;

public class LotteryWinnerDetails : UICustomView {

	public UILabel mTicketNumber;
	public UILabel mUserEmailId;
	public UILabel mLotteryPrize;
	public LotteryWinner mWinner;
	public UIRemoteImage mRemoteImage;

	public void SetData(LotteryWinner winner) {
		mWinner = winner;
		SetText(mTicketNumber, mWinner.ln);
		SetText(mLotteryPrize, mWinner.lp);
		SetText(mUserEmailId, mWinner.nm);
		mRemoteImage.mUrl = winner.pic;
	}
}
