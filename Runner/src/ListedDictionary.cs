using System.Collections.Generic;

/// <summary>
/// A dictionary whose values can also be read by index, 0..Count-1 in the order they were added;
/// removing an entry moves the later ones down by one.
/// </summary>
public class ListedDictionary<TKey, TValue>
{
	Dictionary<TKey, TValue> table = new Dictionary<TKey, TValue>();
	List<TKey> keys = new List<TKey>();
	List<TValue> values = new List<TValue>();

	public int Count
	{
		get { return values.Count; }
	}

	public TValue GetForIndex(int index)
	{
		return values[index];
	}

	public bool TryGetValue(TKey key, out TValue value)
	{
		return table.TryGetValue(key, out value);
	}

	public void Add(TKey key, TValue value)
	{
		table.Add(key, value);
		keys.Add(key);
		values.Add(value);
	}

	public bool Remove(TKey key)
	{
		if(!table.Remove(key))
			return false;
		int index = keys.IndexOf(key);
		keys.RemoveAt(index);
		values.RemoveAt(index);
		return true;
	}
}
