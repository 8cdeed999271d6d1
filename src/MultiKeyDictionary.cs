/*
 * Nests a dictionary of T2 to T3 under each T1 key. Reading the indexer with an unseen T1 key adds
 * an empty inner dictionary instead of throwing.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{

    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!base.ContainsKey(key))
            {
                Add(key, new Dictionary<T2, T3>());
            }
            TryGetValue(key, out Dictionary<T2, T3> inner);
            return inner;
        }
    }

    /// <summary>
    /// Unlike the indexer, this check adds nothing for a missing first key.
    /// </summary>
    public bool ContainsKey(T1 key1, T2 key2)
    {
        TryGetValue(key1, out Dictionary<T2, T3> inner);

        if (inner == null) return false;
        return inner.ContainsKey(key2);
    }
}
