/*
 * Immutable result that pairs a success flag with a string payload, both set only in the
 * constructor.
 */
using UnityEngine;

public class TWResult
{
    private bool _IsSucceeded;
    public bool IsSucceeded
    {
        get { return _IsSucceeded; }
    }

    public string data
    {
        get { return _data; }
    }
    string _data = string.Empty;

    public TWResult(bool IsResSucceeded, string resData)
    {
        _IsSucceeded = IsResSucceeded;
        _data = resData;
    }
}
