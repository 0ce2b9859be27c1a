// Stand-in for the Android-native plugin: a Google +1 button; with no device there is no native button to refresh or click.
public class AN_PlusButton
{
	public int ButtonId { get; private set; }

	public void Refresh()
	{
	}

	public void FireClickAction()
	{
	}
}
