using System;

/// <summary>
/// Base for GUI elements that reports every enable or disable to ActiveStateChanged listeners.
/// </summary>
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
		OnActiveStateChanged();
	}

	protected void OnActiveStateChanged()
	{
		if (ActiveStateChanged != null)
		{
			// Passes activeInHierarchy, so a disable caused by a parent also reports false.
			ActiveStateChanged(this, gameObject.activeInHierarchy);
		}
	}
}
