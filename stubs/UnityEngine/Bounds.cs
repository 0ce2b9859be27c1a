// Stand-in for the Unity engine: Bounds (real maths).
using System;

namespace UnityEngine
{
	public struct Bounds
	{
		private Vector3 m_Center;
		private Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }

		public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }

		/// <summary>
		/// Read-only here, as are min and max below; in Unity all three can be set.
		/// </summary>
		public Vector3 extents { get { return m_Extents; } }

		public Vector3 min { get { return m_Center - m_Extents; } }

		public Vector3 max { get { return m_Center + m_Extents; } }

		/// <summary>
		/// Private in this stub, though Unity's Bounds offers SetMinMax publicly.
		/// </summary>
		private void SetMinMax(Vector3 min, Vector3 max)
		{
			m_Extents = (max - min) * 0.5f;
			m_Center = min + m_Extents;
		}

		public void Encapsulate(Vector3 point)
		{
			Vector3 mn = min;
			Vector3 mx = max;
			SetMinMax(
				new Vector3(Math.Min(mn.x, point.x), Math.Min(mn.y, point.y), Math.Min(mn.z, point.z)),
				new Vector3(Math.Max(mx.x, point.x), Math.Max(mx.y, point.y), Math.Max(mx.z, point.z)));
		}

		public void Encapsulate(Bounds bounds)
		{
			Encapsulate(bounds.center - bounds.extents);
			Encapsulate(bounds.center + bounds.extents);
		}

		public void Expand(float amount)
		{
			amount *= 0.5f;
			m_Extents += new Vector3(amount, amount, amount);
		}

		public bool Contains(Vector3 point)
		{
			Vector3 mn = min;
			Vector3 mx = max;
			return point.x >= mn.x && point.x <= mx.x
				&& point.y >= mn.y && point.y <= mx.y
				&& point.z >= mn.z && point.z <= mx.z;
		}

		public bool Intersects(Bounds bounds)
		{
			Vector3 mn = min;
			Vector3 mx = max;
			Vector3 omn = bounds.min;
			Vector3 omx = bounds.max;
			return mn.x <= omx.x && mx.x >= omn.x
				&& mn.y <= omx.y && mx.y >= omn.y
				&& mn.z <= omx.z && mx.z >= omn.z;
		}

		public static bool operator ==(Bounds lhs, Bounds rhs)
		{
			return lhs.center == rhs.center && lhs.extents == rhs.extents;
		}

		public static bool operator !=(Bounds lhs, Bounds rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object other)
		{
			if (!(other is Bounds))
			{
				return false;
			}
			Bounds b = (Bounds)other;
			return m_Center.Equals(b.m_Center) && m_Extents.Equals(b.m_Extents);
		}

		public override int GetHashCode()
		{
			return m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2);
		}
	}
}
