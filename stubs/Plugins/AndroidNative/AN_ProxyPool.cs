// Stand-in for the Android-native plugin: calls into the native Java side; with no Android device there is no Java side, so a call does nothing.
public static class AN_ProxyPool
{
	public static void CallStatic(string className, string methodName, params object[] args)
	{
	}
}
