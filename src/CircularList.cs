using System;
using System.Collections.Generic;

/// <summary>
/// List whose neighbour lookups wrap around at both ends.
/// </summary>
public class CircularList<T>
{
	#region protected vars
	protected List<T> items = new List<T>();
	#endregion

	#region public methods
	public void Add(T value)
	{
		items.Add (value);
	}

	public T Get(int pos)
	{
		if (pos < items.Count && pos >= 0) {
			return items [pos];
		}
		// Out-of-range positions return the default value instead of throwing.
		return default(T);
	}

	public T FindPrev(Predicate<T> p)
	{
		// Only the first match is used; with no match, the default value is returned.
		int index = items.FindIndex (p);
		if (index < 0) {
			return default(T);
		}
		//If its the first element then return last element for circular behavior
		if (index == 0) {
			return items[items.Count - 1];
		}
		return items[index - 1];
	}

	public T FindNext(Predicate<T> p)
	{
		int index = items.FindIndex (p);
		if (index < 0) {
			return default(T);
		}
		//If its the last element then return first element for circular behavior
		if (index == items.Count - 1) {
			return items[0];
		}
		return items[index + 1];
	}
	#endregion
}
