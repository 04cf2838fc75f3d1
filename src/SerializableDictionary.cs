/*
 * Stores key/value pairs as two parallel lists Unity can serialize, with keys[i] paired with
 * values[i]. Lookups scan keys linearly with IndexOf, so cost grows with the count. Add does not
 * reject duplicate keys, and Get and Remove act on the first match. DictionaryContent carries
 * initial pairs into the params constructor.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public abstract class DictionaryContent<TKey, TValue> where TValue : class {
    public TKey key;
    public TValue value;

    public DictionaryContent(TKey key, TValue value) {
        this.key = key;
        this.value = value;
    }
}

[System.Serializable]
public abstract class SerializableDictionary<TKey, TValue> where TValue : class {
    [SerializeField]
    protected List<TKey> keys = new List<TKey>();

    [SerializeField]
    protected List<TValue> values = new List<TValue>();

    public SerializableDictionary() { }

    public SerializableDictionary(params DictionaryContent<TKey, TValue>[] contents) {
        foreach (var item in contents) {
            Add(item.key, item.value);
        }
    }

    /// <summary>
    /// Returns null both for a missing key and for a stored null value.
    /// </summary>
    public TValue Get(TKey key) {
        int index = GetIndex(key);
        if (index < 0) return null;

        // Guards against the two serialized lists drifting to different lengths. In that case it
        // logs both sizes and returns null.
        if (index >= values.Count) {
            Debug.Log(string.Concat(
                "Index was out of range! ",
                index,
                " vs ",
                values.Count
                ));
            return null;
        }

        return values[index];
    }

    public bool Has(TKey key) {
        return (keys.Contains(key));
    }

    public TValue Add(TKey key, TValue value) {
        keys.Add(key);
        values.Add(value);
        return value;
    }

    public void Remove(TKey key) {
        int index = GetIndex(key);
        if (index < 0)
            return;

        // keys.Remove deletes the first equal key, which is the one at index, because IndexOf also
        // found the first match.
        keys.Remove(keys[index]);
        values.RemoveAt(index);
    }

    public int Count() {
        return keys.Count;
    }

    public void Clear() {
        values.Clear();
        keys.Clear();
    }

    private int GetIndex(TKey key) {
        return keys.IndexOf(key);
    }
}
