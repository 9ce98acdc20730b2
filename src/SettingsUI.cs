/*
 * In Start it replaces the base fades: showing slides the anchor to 0 while fading in, and hiding
 * slides it to 0.5 while fading out.
 */
using UnityEngine;
using DG.Tweening;
using ICSharpCode.SharpZipLib.Zip;

public class SettingsUI : UICustomView {

	public UIAnchor mSettingsContainer;

	// Use this for initialization
	void Start () {
		ShowAnimation = () => 
		{
			Util.UIAnchorMoveX(mSettingsContainer, mFadeInTime, 0f);
			return Util.UIRectFade(mUIRect, mFadeInTime, 1f);
		};
		HideAnimation = () => 
		{
			Util.UIAnchorMoveX(mSettingsContainer, mFadeOutTime, 0.5f);
			return Util.UIRectFade(mUIRect, mFadeOutTime, 0f);
		};
	}
}
