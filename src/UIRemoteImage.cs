/*
 * Loads the picture at mUrl into mTexture through CommonBehavior. Loading happens on assignment
 * when isLoadOnRecieveUrl is set, and, by default, each time the widget becomes visible.
 */
using UnityEngine;
using System;
using ICSharpCode.SharpZipLib.Zip;
using DG.Tweening;

public class UIRemoteImage : UICustomView {

	public bool isLoadOnVisible = true;
	public bool isLoadOnRecieveUrl = false;
	private string _mUrl;
	public bool isPictureLoaded = false;
	public Action OnPictureLoaded;
	public UITexture mTexture;

	public string mUrl {

		get 
		{
			return _mUrl;
		}

		set 
		{
			_mUrl = value;
			if(isLoadOnRecieveUrl) {
				StartCoroutine(CommonBehavior.Instance.LoadPicToUITexure(_mUrl, mTexture));
			}
		}
	}

	public override void OnVisible ()
	{
		if(isLoadOnVisible) {
			StartCoroutine(CommonBehavior.Instance.LoadPicToUITexure(_mUrl, mTexture));
		}
	}
}
