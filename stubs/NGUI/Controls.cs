// Stand-in for NGUI controls and events (EventDelegate, UIEventListener, UIButton, UIToggle, UISlider, UIInput, UICamera): plain, no input devices.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	public bool oneShot;
	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	public bool Execute()
	{
		if (mCallback != null) { mCallback(); return true; }
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		// Like a message: the named method on the target's class or its bases, private ones too; parameters get defaults.
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name != methodName) continue;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
					args[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
				try { m.Invoke(target, args); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
				return true;
			}
		}
		Debug.LogWarning("EventDelegate: no method " + methodName + " on " + target.GetType().Name);
		return false;
	}

	bool Same(EventDelegate d)
	{
		if (mCallback != null) return mCallback == d.mCallback;
		return d.mCallback == null && target == d.target && methodName == d.methodName;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
		{
			if (d == null) continue;
			if (d.oneShot) list.Remove(d);
			d.Execute();
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback call) { return Add(list, new EventDelegate(call)); }

	public static EventDelegate Add(List<EventDelegate> list, EventDelegate ev)
	{
		foreach (EventDelegate d in list) if (d.Same(ev)) return d;
		list.Add(ev);
		return ev;
	}

	public static void Set(List<EventDelegate> list, Callback call) { list.Clear(); list.Add(new EventDelegate(call)); }

	public static bool Remove(List<EventDelegate> list, Callback call)
	{
		return list.RemoveAll(delegate(EventDelegate d) { return d.mCallback == call; }) > 0;
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onPress;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener l = go.GetComponent<UIEventListener>();
		if (l == null) l = go.AddComponent<UIEventListener>();
		return l;
	}
}

public class UICamera : MonoBehaviour
{
	// The object under the pointer; a tap sets it for the length of its events.
	public static GameObject hoveredObject;
}

public class UIButton : MonoBehaviour
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public Color defaultColor = Color.white;
	public Color hover = Color.white;
	public Color pressed = Color.white;
	public string disabledSprite;
	string mNormalSprite;

	UISprite sprite { get { return GetComponent<UISprite>(); } }

	public string normalSprite
	{
		get
		{
			if (mNormalSprite == null && sprite != null) mNormalSprite = sprite.spriteName;
			return mNormalSprite;
		}
		set
		{
			mNormalSprite = value;
			if (sprite != null && isEnabled) sprite.spriteName = value;
		}
	}

	// Disabling turns the collider off (no taps) and shows the disabled sprite when there is one.
	public bool isEnabled
	{
		get
		{
			Collider c = GetComponent<Collider>();
			return enabled && (c == null || c.enabled);
		}
		set
		{
			string normal = normalSprite;
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value; else enabled = value;
			if (sprite != null && (value || !string.IsNullOrEmpty(disabledSprite))) sprite.spriteName = value ? normal : disabledSprite;
		}
	}
}

public class UIToggle : MonoBehaviour
{
	public static UIToggle current;

	public bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mValue;
	bool mStarted;

	void Start()
	{
		mStarted = true;
		mValue = startsActive;
	}

	// Before Start the value is the starting state; after it, a change runs onChange.
	public bool value
	{
		get { return mStarted ? mValue : startsActive; }
		set
		{
			if (!mStarted) { startsActive = value; return; }
			if (mValue == value) return;
			mValue = value;
			UIToggle prev = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = prev;
		}
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}
}

public class UISlider : MonoBehaviour
{
	public static UISlider current;

	public int numberOfSteps;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			if (v == mValue) return;
			mValue = v;
			UISlider prev = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = prev;
		}
	}
}

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public UILabel label;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	string mValue = "";

	// The typed text, shown by the label.
	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? "";
			if (label != null) label.text = mValue;
		}
	}

	public void Submit()
	{
		UIInput prev = current;
		current = this;
		EventDelegate.Execute(onSubmit);
		current = prev;
	}
}

// Not part of NGUI: what the host and tests use to stand for a tap and for typing.
public static class NGUIHost
{
	// A tap on go as NGUI delivers it: press and release, the listener's and the button's click delegates, then the
	// OnClick message. A disabled collider or button, or an inactive object, takes no tap (returns false).
	public static bool Click(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		Collider c = go.GetComponent<Collider>();
		UIButton b = go.GetComponent<UIButton>();
		if ((c != null && !c.enabled) || (b != null && !b.isEnabled)) return false;
		UIEventListener l = go.GetComponent<UIEventListener>();
		UICamera.hoveredObject = go;
		try
		{
			if (l != null && l.onPress != null) l.onPress(go, true);
			if (l != null && l.onPress != null) l.onPress(go, false);
			if (l != null && l.onClick != null) l.onClick(go);
			if (b != null && go)
			{
				UIButton.current = b;
				EventDelegate.Execute(b.onClick);
				UIButton.current = null;
			}
			if (go) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			UICamera.hoveredObject = null;
		}
		return true;
	}

	// Typing text into the field and pressing return.
	public static void Submit(UIInput input, string text)
	{
		input.value = text;
		input.Submit();
	}
}
