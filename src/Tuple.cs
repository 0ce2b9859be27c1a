/// <summary>
/// Mutable pair holding two values in the public fields first and second.
/// </summary>
public class Tuple<T, U>
{
	public T first;

	public U second;

	public Tuple(T first, U second)
	{
		this.first = first;
		this.second = second;
	}

	public Tuple()
	{
	}
}
