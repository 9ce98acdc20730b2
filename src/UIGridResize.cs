/*
 * Keeps a UIGrid's cell width equal to the widget's width divided by maxPerLine, recomputing
 * whenever the widget's dimensions change, including in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIGridResize : MonoBehaviour {

	private UIWidget				m_Widget;
	private UIPanel					m_Panel;
	private UIGrid					mGrid;


	public UIGridResize()
	{
	}

	// Use this for initialization
	void Start () 
	{
		m_Widget = GetComponent<UIWidget> ();
		mGrid = GetComponent<UIGrid> ();
		m_Widget.onChange += new UIWidget.OnDimensionsChanged (updateGrid);
	}

	public void updateGrid()
	{
		// Start assigns mGrid, so calls before Start or on objects without a UIGrid exit here.
		if (mGrid == null) {
			return;
		}

		float w = m_Widget.width / mGrid.maxPerLine;
		mGrid.cellWidth = w;
		mGrid.repositionNow = true;
	}

	// Update is called once per frame
	void Update () 
	{
		if (m_Panel == null)
		{
			m_Panel = m_Widget.panel;
		}
	}
}
