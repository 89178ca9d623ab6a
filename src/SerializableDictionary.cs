/*
 * Wraps a Dictionary so Unity's serializer, which cannot store dictionaries, can save it as two
 * parallel arrays. Before serialization the entries are copied into _keys and _values. After
 * deserialization they are rebuilt into _dict and the arrays are dropped. The inner dictionary is
 * created lazily, and every reading member treats a null one as empty.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


[Serializable]
public class SerializableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IEnumerable, ISerializationCallbackReceiver
{ 
    /// <summary>
    /// The runtime source of truth; it is excluded from Unity serialization and stays null until
    /// first written.
    /// </summary>
    [NonSerialized]
    protected Dictionary<TKey, TValue> _dict;


    void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
    {
        if (_dict == null)
            _dict = new Dictionary<TKey,TValue>();

        ((ICollection<KeyValuePair<TKey, TValue>>)_dict).Add(item);
    }

    bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
    {
        if (_dict == null)
            return false;

        return ((ICollection<KeyValuePair<TKey, TValue>>)_dict).Contains(item);
    }

    void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
    {
        if (_dict == null)
            return;

        ((ICollection<KeyValuePair<TKey, TValue>>)_dict).CopyTo(array, arrayIndex);
    }

    bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
    {
        if (_dict == null)
            return false;

        return ((ICollection<KeyValuePair<TKey, TValue>>)_dict).Remove(item);
    }

    bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
    {
        get
        {
            return false;
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        if (_dict == null)
            return Enumerable.Empty<KeyValuePair<TKey, TValue>>().GetEnumerator();

        return _dict.GetEnumerator();
    }

    IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
    {
        if (_dict == null)
            return Enumerable.Empty<KeyValuePair<TKey, TValue>>().GetEnumerator(); ;

        return _dict.GetEnumerator();
    }

    /// <summary>
    /// Filled only around serialization; null at all other times.
    /// </summary>
    [SerializeField] private TKey[] _keys;
    [SerializeField] private TValue[] _values;

    /// <summary>
    /// Pairs keys and values by position. Keys [a, b, c] with values [1, 2] give a=1, b=2 and
    /// c=default; extra values are ignored, and a repeated key keeps its last value. If either
    /// array is null, the existing dictionary is left as it is.
    /// </summary>
    void ISerializationCallbackReceiver.OnAfterDeserialize()
    {
        if (_keys != null && _values != null)
        {
            if (_dict == null)
            {
                _dict = new Dictionary<TKey, TValue>(_keys.Length);
            }
            else
            {
                _dict.Clear();
            }

            for (int i = 0; i < _keys.Length; ++i) 
            {
                if (i < _values.Length)
                    _dict[_keys[i]] = _values[i];
                else
                    _dict[_keys[i]] = default(TValue);
            }
        }

        _keys = null;
        _values = null;
    }

    void ISerializationCallbackReceiver.OnBeforeSerialize()
    {
        // An empty or missing dictionary is stored as null arrays, which OnAfterDeserialize skips.
        if (_dict == null || _dict.Count == 0)
        {
            _keys = null;
            _values = null;
        }
        else
        {
            int n = _dict.Count;

            _keys = new TKey[n];
            _values = new TValue[n];

            int i = 0;
            foreach (var kvp in _dict)
            {
                _keys[i] = kvp.Key;
                _values[i] = kvp.Value;
                i++;
            }
        }
    }

	// IDictionary implementation
	public int Count
	{
		get
		{
			return _dict != null ? _dict.Count : 0;
		}
	}

	public void Add(TKey key, TValue value)
	{
        if (_dict == null)
            _dict = new Dictionary<TKey, TValue>();
            
		_dict.Add(key, value);
	}

	public bool ContainsKey(TKey key)
	{
		if (_dict == null)
			return false;

		return _dict.ContainsKey(key);
	}

	/// <summary>
	/// Creating the dictionary here keeps the returned collection a live view of later changes;
	/// Values does the same.
	/// </summary>
	public ICollection<TKey> Keys
	{
		get
		{
            if (_dict == null)
                _dict = new Dictionary<TKey, TValue>();

			return _dict.Keys;
		}
	}

	public bool Remove(TKey key)
	{
		if (_dict == null)
			return false;

		return _dict.Remove(key);
	}

	public bool TryGetValue(TKey key, out TValue value)
	{
		if (_dict == null)
		{
			value = default(TValue);
			return false;
		}
		
		return _dict.TryGetValue(key, out value);
	}

	public ICollection<TValue> Values
	{
		get
		{
            if (_dict == null)
                _dict = new Dictionary<TKey, TValue>();

			return _dict.Values;
		}
	}

	public TValue this[TKey key]
	{
		get
		{
			// Reading a missing key throws KeyNotFoundException, whether or not the dictionary
			// exists yet.
			if (_dict == null)
				throw new KeyNotFoundException();

			return _dict[key];
		}
		set
		{
            if (_dict == null)
                _dict = new Dictionary<TKey, TValue>();

			 _dict[key] = value;
		}
	}

    public void Clear()
    {
        if (_dict != null)
            _dict.Clear();
    }

    /// <summary>
    /// Returns the struct enumerator, so foreach over this type avoids boxing.
    /// </summary>
    public Dictionary<TKey, TValue>.Enumerator GetEnumerator()
    {
        if (_dict == null)
            _dict = new Dictionary<TKey, TValue>();

        return _dict.GetEnumerator();
    }
}
