using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Panel navigation: one base view under a stack of panels. A stacked view is shown over the panel
/// below it; a normal view replaces a normal view on top and hides any other panel below it.
/// </summary>
public class UIViewController : MonoBehaviour
{
	public class PanelEntry
	{
		public UICustomView mPanel;
		public UIType mType;
	}

	public Stack<PanelEntry> mPanelStack = new Stack<PanelEntry>();
	public UICustomView mBaseView;

	public void Activate(UICustomView panel, UIType type)
	{
		if (type == UIType.BaseView)
		{
			mBaseView = panel;
			panel.ActivatePanel();
			return;
		}
		if (mPanelStack.Count > 0)
		{
			if (type == UIType.NormalView && mPanelStack.Peek().mType == UIType.NormalView)
				mPanelStack.Pop().mPanel.DeactivatePanel();
			else if (type == UIType.NormalView)
				mPanelStack.Peek().mPanel.DeactivatePanel();
		}
		PanelEntry entry = new PanelEntry();
		entry.mPanel = panel;
		entry.mType = type;
		mPanelStack.Push(entry);
		panel.ActivatePanel();
	}

	/// <summary>
	/// Closes the top panel and shows the one below it, or the base view.
	/// </summary>
	public void Back()
	{
		if (mPanelStack.Count == 0)
			return;
		mPanelStack.Pop().mPanel.DeactivatePanel();
		if (mPanelStack.Count > 0)
			mPanelStack.Peek().mPanel.ActivatePanel();
		else if (mBaseView != null)
			mBaseView.ActivatePanel();
	}

	public void ShowBaseView()
	{
		ClearStack();
		if (mBaseView != null)
			mBaseView.ActivatePanel();
	}

	/// <summary>
	/// Closes every panel, the base view included.
	/// </summary>
	public void Flush()
	{
		ClearStack();
		if (mBaseView != null)
			mBaseView.DeactivatePanel();
	}

	private void ClearStack()
	{
		while (mPanelStack.Count > 0)
			mPanelStack.Pop().mPanel.DeactivatePanel();
	}
}
