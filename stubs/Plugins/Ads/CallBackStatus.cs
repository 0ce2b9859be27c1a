// Stand-in for the channel ad SDK: how a video ad ended.
public enum CallBackStatus
{
	SUCCEED,
	FAILED
}
