/*
 * Holds an IronSource error code and its description. getErrorCode and getCode return the same
 * value, and ToString formats the pair as "code : description".
 */
using UnityEngine;

public class IronSourceError  {
    public IronSourceError(int errorCode, string errorDescription)
    {
        code = errorCode;
        description = errorDescription;
    }

    public int getErrorCode()
    {
        return code;
    }

    public string getDescription()
    {
        return description;
    }

	public int getCode()
	{
		return code;
	}

	public override string ToString()
	{
		return code + " : " + description;
	}

    private string description;
    private int code;
}
