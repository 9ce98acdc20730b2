// The host's commands: what a player (or the editor) does to the running scripts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Commands
{
	/// <summary>Runs one command line; false when the host should stop.</summary>
	public static bool Run(string line)
	{
		// Trimming first means indented lines and lines with trailing spaces read the same; a
		// blank line or one starting with '#' is skipped without running a frame.
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) {
			return true;
		}
		// The count of 3 keeps everything after the second word in arg2, so "call shop Buy 3
		// chips" gives arg1 "shop" and arg2 "Buy 3 chips"; RemoveEmptyEntries lets repeated spaces
		// act as one.
		string[] parts = line.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		string arg1 = parts.Length > 1 ? parts[1] : null;
		string arg2 = parts.Length > 2 ? parts[2] : null;
		switch (parts[0]) {
			case "click":
				// Click takes all text after the command word rather than arg1, so a name with
				// spaces such as "click ok button" reaches Find whole.
				GameObject go = Find(line.Substring(6).Trim());
				bool clicked = false;
				// clicked is only set true if NGUIHost.Click reports a hit, which is what the log
				// below tests.
				EngineHost.Input(() => clicked = NGUIHost.Click(go));
				if (!clicked) {
					Debug.Log("host: nothing to click named " + line.Substring(6).Trim());
				}
				break;
			case "type":
				GameObject field = Find(arg1);
				UIInput input = field != null ? field.GetComponentInChildren<UIInput>() : null;
				if (input == null) {
					Debug.Log("host: no input named " + arg1);
				} else {
					EngineHost.Input(() => NGUIHost.Submit(input, arg2 ?? string.Empty));
				}
				break;
			case "call":
				EngineHost.Input(() => Call(arg1, arg2));
				break;
			case "network":
				// Any argument other than "off", including none at all, makes the network
				// reachable.
				EngineHost.NetworkReachable = arg1 != "off";
				break;
			case "fb":
				Facebook.Unity.FB.StandIn.CancelNextLogin = arg1 == "cancel";
				break;
			case "show":
				Debug.Log(Show());
				break;
			case "load":
				SceneManager.LoadScene(arg1);
				break;
			case "wait":
				// The invariant culture makes "0.5" parse the same whatever the machine's locale.
				EngineHost.RunFrames(float.Parse(arg1, CultureInfo.InvariantCulture));
				break;
			case "pause":
				EngineHost.ApplicationPause(true);
				break;
			case "resume":
				EngineHost.ApplicationPause(false);
				break;
			case "back":
				// The Escape key is set and one frame runs at once, then the shared frame after
				// the switch runs a second.
				EngineHost.KeyDownThisFrame = KeyCode.Escape;
				EngineHost.Frame();
				break;
			case "quit":
				// Quit returns before the trailing frame, so nothing more runs.
				return false;
			default:
				Debug.Log("host: unknown command " + parts[0]);
				break;
		}
		// Every other command, unknown ones included, is followed by one frame; false is returned
		// once the scripts have asked to quit.
		EngineHost.Frame();
		return !EngineHost.QuitRequested;
	}

	/// <summary>The active object of that name (or path "a/b" ending in it), the most recently made first.</summary>
	public static GameObject Find(string name)
	{
		List<GameObject> all = new List<GameObject>(EngineHost.AllObjects());
		// Walking the copy backwards makes the latest-made match win; the "/" prefix means "ok"
		// matches "Panel/ok" but not "Panel/bok".
		for (int i = all.Count - 1; i >= 0; i--) {
			GameObject go = all[i];
			if (go.activeInHierarchy && (go.name == name || Path(go).EndsWith("/" + name))) {
				return go;
			}
		}
		return null;
	}

	/// <summary>Calls a method an inspector binding would call: OBJECT METHOD [ARG], on the first component that has it.</summary>
	static void Call(string objectName, string rest)
	{
		// p[0] is the method name and p[1], if present, the argument text; with no rest p[0] is
		// empty and no method matches.
		string[] p = (rest ?? string.Empty).Split(new char[] { ' ' }, 2);
		GameObject go = Find(objectName);
		if (go == null) {
			Debug.Log("host: no object named " + objectName);
			return;
		}
		// Inactive components are included, but only those on the named object itself are tried,
		// not its children's.
		foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true)) {
			if (mb.gameObject != go) {
				continue;
			}
			foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)) {
				ParameterInfo[] ps = m.GetParameters();
				// Only methods of zero or one parameter qualify, and the first such one that
				// reflection returns with the name is called.
				if (m.Name != p[0] || ps.Length > 1) {
					continue;
				}
				object[] a = ps.Length == 0 ? new object[0] : new object[] { Convert(p.Length > 1 ? p[1] : null, ps[0].ParameterType, go) };
				object r = m.Invoke(mb, a);
				if (r is System.Collections.IEnumerator) {
					mb.StartCoroutine((System.Collections.IEnumerator)r);
				}
				return;
			}
		}
		Debug.Log("host: no method " + p[0] + " on " + objectName);
	}

	static object Convert(string s, Type t, GameObject go)
	{
		if (t == typeof(GameObject)) {
			// A GameObject parameter gets the named object, or the target object itself when no
			// text was given.
			return s != null ? Find(s) : go;
		}
		if (t.IsEnum) {
			return Enum.Parse(t, s);
		}
		// No text gives the type's default (0, false) or null; otherwise the text is converted
		// with the invariant culture, so "2.5" becomes 2.5f for a float.
		return s == null ? (t.IsValueType ? Activator.CreateInstance(t) : null) : System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	/// <summary>The screen: every active label's text and every active button, by object path.</summary>
	public static string Show()
	{
		StringBuilder sb = new StringBuilder("---- screen (" + SceneManager.GetActiveScene().name + ")\n");
		foreach (GameObject go in EngineHost.AllObjects()) {
			// Objects that are active but faded to alpha 0 are left out, matching what a player
			// could see.
			if (!go.activeInHierarchy || Faded(go)) {
				continue;
			}
			UILabel label = go.GetComponent<UILabel>();
			if (label != null && label.enabled && label.text.Length > 0) {
				// Newlines are escaped so each label stays on one output line.
				sb.Append("label  ").Append(Path(go)).Append(" = ").Append(label.text.Replace("\n", "\\n")).Append('\n');
			}
			if (go.GetComponent<UIButton>() != null) {
				sb.Append("button ").Append(Path(go)).Append('\n');
			}
		}
		return sb.Append("----").ToString();
	}

	/// <summary>Faded out: the object or one above it has an NGUI alpha of about 0 (views hide so, staying active).</summary>
	static bool Faded(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent) {
			UIRect r = t.GetComponent<UIRect>();
			// The walk goes up to the root, so one faded panel hides everything under it; below
			// 0.01 counts as invisible.
			if (r != null && r.alpha < 0.01f) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The path is built from the object up to its root, giving for example "UI Root/Panel/ok", the
	/// form Find's suffix test matches.
	/// </summary>
	public static string Path(GameObject go)
	{
		string p = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent) {
			p = t.name + "/" + p;
		}
		return p;
	}
}
