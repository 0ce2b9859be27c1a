using UnityEngine;

/// <summary>
/// Ring waypoint drawn with particles; hiding the visual stops the particles, showing it plays them.
/// </summary>
public class ParticleWaypointVisualCircle : WaypointVisual
{
	public ParticleSystem[] particles;

	public override bool Enabled
	{
		get
		{
			return base.Enabled;
		}
		set
		{
			base.Enabled = value;
			if (particles == null)
			{
				return;
			}
			foreach (ParticleSystem ps in particles)
			{
				if (ps == null)
				{
					continue;
				}
				if (value)
				{
					ps.Play();
				}
				else
				{
					ps.Stop();
				}
			}
		}
	}
}
