/*
 * Base for NGUI views. It switches input on and off by enabling or disabling the BoxColliders
 * found under its rect. ActivatePanel plays ShowAnimation and enables input once the tween
 * completes; DeactivatePanel plays HideAnimation and disables input as it starts. Collider lookups
 * are cached until isDirty is set again. Update raises OnVisible or OnInvisible when the widget's
 * visibility flips.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using DG.Tweening;

public class UICustomView : MonoBehaviour 
{

	public bool IsPanelActive = false;
	public bool isVisibleByCamera = false;
	public UIWidget mWidget;
	public UIRect mUIRect;
	public UIButton mButton;
	public bool isToggle = false;
	public bool isButton = false;
	public bool isActiveOnStart = false;
	public Action mCustomCallBackOnActivate;
	public Action mCustomCallBackOnDeActivate;
	public Func<Tweener> ShowAnimation;
	public Func<Tweener> HideAnimation;
	public float mFadeInTime = 0.2f;
	public float mFadeOutTime = 0.2f;
	public List<BoxCollider> colliderCache = new List<BoxCollider>();
	public bool isDirty = true;

	void Awake()
	{
		if(mUIRect == null) {
			mUIRect = GetComponent<UIRect>();
		}

		if(mWidget == null) { 
			mWidget = GetComponent<UIWidget>();
		}

		GetButton();

		// These are default fades. Subclasses that assign their own in Start replace them, because
		// Awake runs first.
		ShowAnimation = () => 
		{
			return Util.UIRectFade(mUIRect, mFadeInTime, 1f);
		};
		HideAnimation = () => 
		{
			return Util.UIRectFade(mUIRect, mFadeOutTime, 0f);
		};

		if(isActiveOnStart) {
			ActivateControl();
		}
		else {
			DeactivateControl();
		}
	}

	public UIButton GetButton()
	{
		if(isButton && mButton == null) 
		{
			mButton = GetComponent<UIButton>();
			if(mButton == null) 
			{
				mButton = gameObject.AddComponent<UIButton>();
			}

			isButton = true;
		}
		return mButton;
	}

	public void SetText(UILabel text, string textToDisplay) {
		if(text != null) 
		{
			text.text = textToDisplay;
		}
	}

	public void SetImage(UISprite image, string spriteName) {
		if(image != null) 
		{
			image.spriteName = spriteName;
		}
	}

	public void DeactivateControl() {
		CacheColliders();
		DisableWidget();
		IsPanelActive = false;
	}

	public void ActivateControl() {
		CacheColliders();
		EnableWidget();
		IsPanelActive = true;
	}

	public void DeactivatePanel() {
		// Input goes off when the hide tween starts, so nothing can be tapped during the fade-out.
		HideAnimation().OnStart(() =>
			{
				InvokeCallBack(mCustomCallBackOnDeActivate);
				InvokeCallBack(DeactivateControl);
			}
			);
	}

	public void ActivatePanel() {
		ShowAnimation().OnComplete(() => 
				{ 
					InvokeCallBack(mCustomCallBackOnActivate);
					InvokeCallBack(ActivateControl);
				}
			);
	}

	public void DisableWidget() {
		foreach(BoxCollider col in colliderCache) 
		{
			col.enabled = false;
		}
	}
	
	public void EnableWidget() {
		foreach(BoxCollider col in colliderCache) 
		{
			col.enabled = true;
		}
	}

	/// <summary>
	/// After children are added, isDirty must be set to true again, or their colliders are never
	/// cached.
	/// </summary>
	private void CacheColliders()
	{
		if(!isDirty) {
			return;
		}
		colliderCache.Clear();
		GetColliders(mUIRect.gameObject);
		isDirty = false;
	}

	/// <summary>
	/// Recursion stops at any child that has its own UICustomView, so nested views keep control of
	/// their own colliders.
	/// </summary>
	private void GetColliders(GameObject go) {
		Transform trans = go.transform;
		foreach(Transform child in trans) {
			UICustomView customView = child.GetComponent<UICustomView>();
			if(customView == null) {
				BoxCollider customCollider = child.GetComponent<BoxCollider>();
				if(customCollider != null) {
					colliderCache.Add(customCollider);
				}
				GetColliders(child.gameObject);
			}
		}
	}

	public virtual void OnVisible()
	{

	}

	public virtual void OnInvisible()
	{

	}

	void CheckVisibility()
	{
		if(mWidget != null) {
			if(mWidget.isVisible && !isVisibleByCamera) {
				isVisibleByCamera = true;
				OnVisible();
			}
			
			if(!mWidget.isVisible && isVisibleByCamera) {
				isVisibleByCamera = false;
				OnInvisible();
			}
		}
		
	}
	
	void Update()
	{
		CheckVisibility();
	}

	private void InvokeCallBack(Action callBack) {
		if(callBack != null) {
			callBack();
		}
	}
}
