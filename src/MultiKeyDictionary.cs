/*
 * Two-level dictionary keyed first by T1 then by T2, whose indexer creates an empty inner
 * dictionary for any missing outer key.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    /// <summary>
	/// Allows for accessing of just the 2 keys in a 2D way.
	/// </summary>
	public Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!ContainsKey(key)) Add(key, new Dictionary<T2, T3>());

            Dictionary<T2, T3> dict;
            TryGetValue(key, out dict);
            return dict;
        }
    }

    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> d;
        // TryGetValue leaves d null when key1 is absent, giving false without creating an entry.
        TryGetValue(key1, out d);
        if (d == null)
        {
            return false;
        }
        else
        {
            return d.ContainsKey(key2);
        }
    }
}
