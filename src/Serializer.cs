/*
 * Wraps SharpSerializer to turn objects into byte arrays and back, either as XML or as binary,
 * chosen by the constructor flag. Each call builds a fresh serializer and memory stream. Any
 * exception is logged, and null or default(T) is returned instead of throwing, so callers must
 * check the result.
 */
using System.IO;
using System;
using Polenter.Serialization;
using UnityEngine;

public static class Serializer
{

    /// <summary>
    /// Bytes written here must be read back with DeserializeXML, because the XML and binary formats
    /// are not interchangeable.
    /// </summary>
    public static byte[] SerializeXML<T>(T values)
    {
        try
        {
            using (var stream = new MemoryStream())
            {
                SharpSerializer serializer = new SharpSerializer(false);
                serializer.Serialize(values, stream);
                return stream.ToArray();
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
            return null;
        }
    }

    public static byte[] Serialize(object values)
    {
        try
        {
            using (var stream = new MemoryStream())
            {
                SharpSerializer serializer = new SharpSerializer(true);
                serializer.Serialize(values, stream);
                return stream.ToArray();
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
            return null;
        }
    }
  
    public static T DeserializeXML<T>(byte[] input)
    {
        try
        {
            using (var stream = new MemoryStream(input))
            {
                SharpSerializer serializer = new SharpSerializer(false);

                // A stored object that is not a T makes the cast throw, and the catch turns that
                // into default(T); a null input ends the same way.
                return (T)serializer.Deserialize(stream);
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);

            return default(T);
        }
    }

    public static T Deserialize<T>(byte[] input)
    {
        try
        {
            using (var stream = new MemoryStream(input))
            {
                SharpSerializer serializer = new SharpSerializer(true);
                
                return (T)serializer.Deserialize(stream);
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);

            return default(T);

        }
    }
}
