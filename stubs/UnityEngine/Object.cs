// Stand-in for UnityEngine (engine core): Object, GameObject, Component, Behaviour, MonoBehaviour; plain, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Objects here are plain managed instances with a destroyed flag instead of a native engine
	/// object, so == null, the bool conversion and Equals all read m_destroyed, while destroy,
	/// clone and find calls go to EngineHost.
	/// </summary>
	public class Object
	{
		static int nextId;
		internal string m_name = "";
		internal bool m_destroyed;
		/// <summary>
		/// Ids here count up from 1 for every object made, whereas Unity gives objects created at
		/// runtime negative instance ids.
		/// </summary>
		internal int m_id = ++nextId;

		public string name
		{
			get { Component c = this as Component; return (object)c != null && (object)c.m_go != null ? c.m_go.m_name : m_name; }
			set { Component c = this as Component; if ((object)c != null && (object)c.m_go != null) c.m_go.m_name = value; else m_name = value; }
		}
		public int GetInstanceID() { return m_id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && m_destroyed); }
		public override int GetHashCode() { return m_id; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.m_destroyed, bn = (object)b == null || b.m_destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !(o == null); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj != null) EngineHost.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (obj != null) EngineHost.DestroyNow(obj); }
		/// <summary>
		/// allowAssets is ignored in this stub and the call goes straight to the one-argument form,
		/// while Unity without it refuses to destroy assets.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowAssets) { DestroyImmediate(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null) go.transform.root.gameObject.m_persistent = true;
		}

		public static Object Instantiate(Object original) { return EngineHost.Clone(original, null, false, null); }
		public static Object Instantiate(Object original, Transform parent) { return EngineHost.Clone(original, parent, false, null); }
		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) { return EngineHost.Clone(original, parent, worldPositionStays, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineHost.Clone(original, null, false, new PosRot(position, rotation)); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return EngineHost.Clone(original, parent, false, new PosRot(position, rotation)); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

		public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) { return EngineHost.FindAll(type, false).ToArray(); }
	}

	internal class PosRot
	{
		public Vector3 pos; public Quaternion rot;
		public PosRot(Vector3 p, Quaternion r) { pos = p; rot = r; }
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_active = true, m_live, m_persistent;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			m_name = name;
			m_transform = (Transform)EngineHost.NewComponent(typeof(Transform), this);
			m_components.Add(m_transform);
			EngineHost.Created(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; (object)t != null; t = t.m_parent) if (!t.m_go.m_active) return false;
				return true;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value) { EngineHost.SetActive(this, value); }
		public bool CompareTag(string t) { return tag == t; }

		public Component AddComponent(Type type) { return EngineHost.AddComponent(this, type); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}
		public T GetComponent<T>() { object c = GetComponent(typeof(T)); return c == null ? default(T) : (T)c; }
		public T[] GetComponents<T>() { return Collect(typeof(T), false, true, false).ConvertAll(c => (T)(object)c).ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { List<Component> l = Collect(typeof(T), true, includeInactive, true); return l.Count > 0 ? (T)(object)l[0] : default(T); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect(typeof(T), true, includeInactive, false).ConvertAll(c => (T)(object)c).ToArray(); }
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; (object)t != null; t = t.m_parent)
			{
				if (!t.m_go.activeInHierarchy) continue;
				Component c = t.m_go.GetComponent(typeof(T));
				if ((object)c != null) return (T)(object)c;
			}
			return default(T);
		}

		internal List<Component> Collect(Type type, bool children, bool includeInactive, bool first)
		{
			List<Component> res = new List<Component>();
			CollectInto(res, type, children, includeInactive, first);
			return res;
		}
		void CollectInto(List<Component> res, Type type, bool children, bool includeInactive, bool first)
		{
			if (children && !includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c)) { res.Add(c); if (first) return; }
			}
			if (!children) return;
			foreach (Transform t in m_transform.m_children.ToArray())
			{
				t.m_go.CollectInto(res, type, true, includeInactive, first);
				if (first && res.Count > 0) return;
			}
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { EngineHost.Send(this, methodName, value, options, 0); }
		public void SendMessage(string methodName, SendMessageOptions options) { EngineHost.Send(this, methodName, null, options, 0); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { EngineHost.Send(this, methodName, value, options, 1); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { EngineHost.Send(this, methodName, null, options, 1); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { EngineHost.Send(this, methodName, value, options, 2); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { EngineHost.Send(this, methodName, null, options, 2); }

		public static GameObject Find(string name) { return EngineHost.FindByName(name); }
		public static GameObject FindWithTag(string tag) { GameObject[] all = FindGameObjectsWithTag(tag); return all.Length > 0 ? all[0] : null; }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		/// <summary>
		/// Any tag string is accepted here, so an unknown tag gives an empty array, and null from
		/// FindWithTag, while Unity throws a UnityException for a tag not defined in the tag
		/// manager.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> res = new List<GameObject>();
			foreach (GameObject go in EngineHost.world) if (!go.m_destroyed && go.tag == tag && go.activeInHierarchy) res.Add(go);
			return res.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject m_go;
		internal int m_wireDepth;
		internal bool m_referencesSet;
		protected Component() { m_go = EngineHost.constructing; }

		public GameObject gameObject { get { return m_go; } }
		public Transform transform { get { return (object)m_go == null ? null : m_go.m_transform; } }
		public string tag { get { return m_go.tag; } set { m_go.tag = value; } }
		public bool CompareTag(string t) { return m_go.tag == t; }
		public Component GetComponent(Type type) { return m_go.GetComponent(type); }
		public T GetComponent<T>() { return m_go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_go.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_go.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_go.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_go.SendMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_go.BroadcastMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_go.BroadcastMessage(methodName, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_go.SendMessageUpwards(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled { get { return m_enabled; } set { EngineHost.SetEnabled(this, value); } }
		public bool isActiveAndEnabled { get { return m_enabled && !m_destroyed && m_go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started, m_onEnabled;
		public bool useGUILayout = true;

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineHost.FindMethod(GetType(), methodName, value != null ? 1 : 0);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			IEnumerator e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { value } : null);
			return EngineHost.StartCoroutine(this, e, methodName);
		}
		public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutines(this, routine, null, null); }
		public void StopCoroutine(Coroutine routine) { EngineHost.StopCoroutines(this, null, routine, null); }
		public void StopCoroutine(string methodName) { EngineHost.StopCoroutines(this, null, null, methodName); }
		public void StopAllCoroutines() { EngineHost.StopCoroutines(this, null, null, null); }

		public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { EngineHost.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { EngineHost.CancelInvoke(this, methodName); }
		public bool IsInvoking() { return EngineHost.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return EngineHost.IsInvoking(this, methodName); }
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
