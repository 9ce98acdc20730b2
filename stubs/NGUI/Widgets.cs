// Stand-in for NGUI widgets (UIRect, UIWidget, UILabel, UISprite, UITexture, UIAtlas, UIPanel, UIRoot, UIAnchor): plain state, no rendering.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public delegate void OnDimensionsChanged();

	public OnDimensionsChanged onChange;
	public int depth;
	protected Color mColor = Color.white;
	protected int mWidth = 100;
	protected int mHeight = 100;
	UIPanel mPanel;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }

	public int width { get { return mWidth; } set { if (mWidth != value) { mWidth = value; if (onChange != null) onChange(); } } }
	public int height { get { return mHeight; } set { if (mHeight != value) { mHeight = value; if (onChange != null) onChange(); } } }
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
	// Nothing is drawn: an enabled widget on an active object, not faded out.
	public bool isVisible { get { return enabled && gameObject.activeInHierarchy && mColor.a > 0.001f; } }

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
			return mPanel;
		}
	}

	public virtual void MarkAsChanged() { }
	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	string mText = "";

	public int fontSize = 16;
	public Color effectColor = Color.black;

	public string text { get { return mText; } set { mText = value ?? ""; } }
}

[System.Serializable]
public class UISpriteData
{
	public string name;
}

public class UIAtlas : MonoBehaviour
{
	static UIAtlas sDefault;

	// The sprites this atlas holds; empty unless a host fills it.
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		foreach (UISpriteData s in spriteList) if (s.name == name) return s;
		return null;
	}

	// The atlas a sprite draws from when none was assigned (scenes are not written, so prefabs carry none).
	internal static UIAtlas Default
	{
		get
		{
			if (sDefault == null)
			{
				GameObject go = new GameObject("UIAtlas");
				Object.DontDestroyOnLoad(go);
				sDefault = go.AddComponent<UIAtlas>();
			}
			return sDefault;
		}
	}
}

public class UISprite : UIWidget
{
	UIAtlas mAtlas;
	float mFill = 1f;

	public string spriteName;

	public UIAtlas atlas { get { if (mAtlas == null) mAtlas = UIAtlas.Default; return mAtlas; } set { mAtlas = value; } }
	public float fillAmount { get { return mFill; } set { mFill = Mathf.Clamp01(value); } }
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIDrawCall
{
	public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }
}

public class UIPanel : UIRect
{
	float mAlpha = 1f;

	public int depth;
	public string sortingLayerName;
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public Vector4 baseClipRegion;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public void SetRect(float x, float y, float width, float height)
	{
		baseClipRegion = new Vector4(x + width * 0.5f, y + height * 0.5f, width, height);
	}

	// Nothing is drawn, so every active widget counts as on screen.
	public bool IsVisible(UIWidget w)
	{
		return w != null && w.gameObject.activeInHierarchy;
	}
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	public int activeHeight { get { return manualHeight; } }
}

public class UIAnchor : MonoBehaviour
{
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 pixelOffset = Vector2.zero;
}
