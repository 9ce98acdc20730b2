// Stand-in for NGUI layout and helpers (UIGrid, UIScrollView, UIDragScrollView, UICenterOnChild, NGUITools, NGUIMath): plain, no rendering.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (repositionNow) Reposition();
	}

	// Lays the children out in cells, in sibling order, maxPerLine to a line (0: one line).
	public void Reposition()
	{
		repositionNow = false;
		int i = 0;
		foreach (Transform t in transform)
		{
			if (hideInactive && !t.gameObject.activeSelf) continue;
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int pos = maxPerLine > 0 ? i % maxPerLine : i;
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * pos, -cellHeight * line, z)
				: new Vector3(cellWidth * line, -cellHeight * pos, z);
			i++;
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public Movement movement = Movement.Horizontal;
	// Nothing is dragged, so the scroll never moves.
	public Vector3 currentMomentum = Vector3.zero;
}

public class UIDragScrollView : MonoBehaviour
{
	UIScrollView mScrollView;

	public UIScrollView scrollView { get { return mScrollView; } set { mScrollView = value; } }
}

public class UICenterOnChild : MonoBehaviour
{
}

public static class NGUITools
{
	static float mVolume = 1f;
	static AudioSource mSource;

	public static float soundVolume { get { return mVolume; } set { mVolume = value; } }

	// Plays the clip once on a shared audio source (nothing is heard here).
	public static AudioSource PlaySound(AudioClip clip)
	{
		if (clip == null || mVolume < 0.01f) return null;
		if (mSource == null)
		{
			GameObject go = new GameObject("NGUI Sound");
			Object.DontDestroyOnLoad(go);
			mSource = go.AddComponent<AudioSource>();
		}
		mSource.PlayOneShot(clip, mVolume);
		return mSource;
	}

	// A new empty object under parent, on the parent's layer.
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		if (parent != null)
		{
			go.transform.SetParent(parent.transform, false);
			go.layer = parent.layer;
		}
		return go;
	}

	// A copy of prefab under parent, on the parent's layer, placed at the parent's origin.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}
}

public static class NGUIMath
{
	// Bounds of the active widgets under root, in root's space (positions summed up the parents; widgets centred).
	public static Bounds CalculateRelativeWidgetBounds(Transform root)
	{
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>())
		{
			Vector3 p = Vector3.zero;
			for (Transform t = w.transform; t != null && t != root; t = t.parent) p += t.localPosition;
			Vector3 half = new Vector3(w.width * 0.5f, w.height * 0.5f, 0f);
			if (!any) { min = p - half; max = p + half; any = true; }
			else { min = Vector3.Min(min, p - half); max = Vector3.Max(max, p + half); }
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}
}
