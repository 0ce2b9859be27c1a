/*
 * Base for GUI elements that raise ActiveStateChanged with themselves and a flag. Enabling reports
 * activeInHierarchy, and disabling always reports false.
 */
using System;

public abstract class GUIMember : TouchSurface
{
	public Action<GUIMember, bool> ActiveStateChanged;

	public virtual void Initialize()
	{
	}

	protected virtual void OnEnable()
	{
		OnActiveStateChanged();
	}

	protected virtual void OnDisable()
	{
		if (ActiveStateChanged != null)
		{
			ActiveStateChanged(this, false);
		}
	}

	protected void OnActiveStateChanged()
	{
		if (ActiveStateChanged != null)
		{
			ActiveStateChanged(this, gameObject.activeInHierarchy);
		}
	}
}
