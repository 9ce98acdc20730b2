/*
 * Waits a frame at a time until the lottery manager has week data, then decides whether to show
 * this icon. If either lottery flag is on and the panel is hidden, it shows the panel, starts the
 * particles, sets the prize label and points both prize images at a URL built from the prize text.
 * If the icon flag is off, it switches off afterwards, even right after showing.
 */
using System.Collections;
using UnityEngine;

public class LotteryIcon : UICustomView {
    public UILabel mPrize;

    public UIRemoteImage mLobbyScreenLotteryIconPrizePic;
    public UIRemoteImage mLotteryHomePanelPrizePic;

    public ParticleSystem mIconParticleSystem;

    private void SwitchOff() {
        DeactivatePanel();
        mIconParticleSystem.Stop();
    }

    private void Start() {
        StartCoroutine(CheckIfLotteryIconAvailable());
    }

    public IEnumerator CheckIfLotteryIconAvailable() {
        while (!GenericSingleton<LotteryManager>.Instance.IsLotteryWeekDataAvailable()) {
            yield return null;
        }
        SetData();
    }

    private void SetData() {
        if (RuntimeManager.Instance.IsLotteryIconOn() || RuntimeManager.Instance.IsLotteryOn()) {
            if (!IsPanelActive) {
                Util.LogError("RuntimeManager.Instance.IsLotteryIconOn() : " + RuntimeManager.Instance.IsLotteryIconOn());
                ActivatePanel();
                mIconParticleSystem.Play();
                SetText(mPrize, GenericSingleton<LotteryManager>.Instance.GetLotteryWeekData().mLotteryDetails.mLotteryPrize);
                // Example: a prize text X gives the image path images/lotteryprizes/X.png.
                string url = Util.GetServerUrl("images/lotteryprizes/" + mPrize.text + ".png");
                mLobbyScreenLotteryIconPrizePic.mUrl = url;
                mLotteryHomePanelPrizePic.mUrl = url;
            }
        }
        if (!RuntimeManager.Instance.IsLotteryIconOn()) {
            Util.LogError("RuntimeManager.Instance.IsLotteryIconOn() : " + RuntimeManager.Instance.IsLotteryIconOn());
            SwitchOff();
        }
    }
}
