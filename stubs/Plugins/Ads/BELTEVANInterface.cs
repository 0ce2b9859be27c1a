// Stand-in for the channel ad SDK: no interstitial ad is ever ready or shown.
public class BELTEVANInterface
{
	static BELTEVANInterface instance;

	public static BELTEVANInterface Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new BELTEVANInterface();
			}
			return instance;
		}
	}

	public bool GetIntersFlag()
	{
		return false;
	}

	public void ShowInters()
	{
	}
}
