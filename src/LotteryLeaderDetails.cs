/*
 * Fills one leaderboard row's name, tickets, level and rank labels and profile image URL from a
 * LotteryLeader, keeping it in mLeader.
 */
using UnityEngine;

public class LotteryLeaderDetails : UICustomView {
    public UILabel mName;
    public UILabel mTickets;
    public UILabel mLevel;
    public UILabel mRank;
    public LotteryLeader mLeader;
    public UIRemoteImage mProfilePic;
    public GameObject mRankPic;
    public UIRect mContainer;
    
    public void SetData (LotteryLeader leader)
    {
        mLeader = leader;
        SetText(mName, leader.GetName());
        SetText(mTickets, leader.GetNumberOfTickets().ToString());
        SetText(mLevel, leader.GetLevel().ToString());
        SetText(mRank, leader.GetRank().ToString());
        mProfilePic.mUrl = leader.GetImage();
    }
}
