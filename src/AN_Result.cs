/// <summary>
/// Holds one success flag, set once in the constructor, and exposes it both as IsSucceeded and as
/// its negation IsFailed.
/// </summary>
public class AN_Result {

	protected bool _IsSucceeded = true;

	public AN_Result(bool IsResultSucceeded)
	{
		_IsSucceeded = IsResultSucceeded;
	}

	public bool IsSucceeded
	{
		get{
			return _IsSucceeded;
		}
	}

	public bool IsFailed
	{
		get{
			return !_IsSucceeded;
		}
	}
}
