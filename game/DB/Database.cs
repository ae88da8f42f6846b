/*
 * Holds a serialized list of Data entries in a singleton database and returns entries by key, by
 * index or at random; Data exposes only its serialized key.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace DB
{

public class Database<T>: Singleton<Database<T>> where T : Data
{
	[SerializeField]
	private List<T> entries;

	public List<T> Entries
	{
		get
		{
			return entries;
		}
	}
	
	public int Count
	{
		get
		{
			return entries.Count();
		}
	}

	public T Get(string key)
	{
		// Returns null when no key matches, and throws if two entries share the key.
		return entries.SingleOrDefault(m => m.Key == key);
	}

	public T Get(int index)
	{
		return entries[index];
	}

	public T GetRandom()
	{
		// Each entry gets a random sort key and the first is taken, so an empty list throws.
		return entries.OrderBy(e => Random.value).First();
	}
}

[System.Serializable]
public class Data
{
	[SerializeField]
	private string key;
	public string Key
	{
		get
		{
			return key;
		}
	}
}

}
