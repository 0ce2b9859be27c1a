// Stand-in for the Android-native plugin: a clickable preview button; a click on its collider dispatches the "click" event.
using UnionAssets.FLE;

public class DefaultPreviewButton : EventDispatcher
{
	void OnMouseUpAsButton()
	{
		OnClick();
	}

	protected virtual void OnClick()
	{
		dispatch("click");
	}
}
