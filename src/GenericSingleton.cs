using UnityEngine;

/// <summary>
/// Base of a component with one instance: the first one awake registers itself, later copies are
/// destroyed, and a persistent one survives scene loads.
/// </summary>
public abstract class GenericSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	protected virtual bool IsPersistant { get { return false; } }

	public static T Instance
	{
		get
		{
			if (instance == null)
				instance = (T)FindObjectOfType(typeof(T));
			return instance;
		}
	}

	protected virtual void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this as T;
		if (IsPersistant)
			DontDestroyOnLoad(gameObject);
	}
}
