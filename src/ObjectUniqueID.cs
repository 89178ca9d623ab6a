/*
 * Gives an object a GUID that is kept as a serialized string and parsed into a cached Guid on
 * first read, plus flags for Transform and ActiveSelf, both set by default.
 */
using UnityEngine;

public class ObjectUniqueID : MonoBehaviour
{
    [System.Flags]
    public enum SerializableFlags
    {
        None = 0,
        Transform = (1 << 0),
        ActiveSelf = (1 << 1),
    }

    [SerializeField]
    private string guidAsString;
    private System.Guid _guid;

    public System.Guid guid
    {
        get
        {
            // The string is parsed only while the cache is empty, so it is parsed at most once
            // after a successful read.
            if (_guid == System.Guid.Empty && !string.IsNullOrEmpty(guidAsString))
            {
                _guid = new System.Guid(guidAsString);
            }
            return _guid;
        }
    }

    public SerializableFlags serializableFlags = SerializableFlags.Transform | SerializableFlags.ActiveSelf;

    public void Generate()
    {
        _guid = System.Guid.NewGuid();    
        // The serialized string is written from the new value, so later reads agree with it.
        guidAsString = guid.ToString();
    }
}
