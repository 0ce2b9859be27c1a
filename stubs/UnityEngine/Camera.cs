// Stand-in for the Unity engine: a camera, with real projection maths (screen, viewport and world points); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		bool orthographicFlag;
		float orthographicHalfHeight = 5f;
		/// <summary>
		/// Perspective field of view in degrees, fixed at Unity's default of 60, because this stub
		/// gives no fieldOfView setter.
		/// </summary>
		float fov = 60f;
		float near = 0.3f;
		float far = 1000f;
		Matrix4x4? projectionOverride;

		public static Camera main
		{
			get
			{
				foreach (Camera camera in Enabled())
					if (camera.CompareTag("MainCamera")) return camera;
				return null;
			}
		}

		public static Camera[] allCameras { get { return Enabled().ToArray(); } }

		static List<Camera> Enabled()
		{
			List<Camera> cameras = new List<Camera>();
			foreach (Object o in FindAll(typeof(Camera)))
			{
				Camera camera = (Camera)o;
				if (camera.enabled) cameras.Add(camera);
			}
			return cameras;
		}

		/// <summary>Host: how many times Render was called.</summary>
		public int RenderCount { get; private set; }

		public bool orthographic { get { return orthographicFlag; } set { orthographicFlag = value; } }
		public float orthographicSize { get { return orthographicHalfHeight; } set { orthographicHalfHeight = value; } }
		public float nearClipPlane { get { return near; } set { near = value; } }
		public float farClipPlane { get { return far; } set { far = value; } }
		public int cullingMask { get; set; } = -1;
		/// <summary>
		/// Always the screen's width over its height; Unity's aspect can also be set by a script.
		/// </summary>
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }
		internal int pixelWidth { get { return Screen.width; } }
		internal int pixelHeight { get { return Screen.height; } }

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (projectionOverride.HasValue) return projectionOverride.Value;
				if (orthographicFlag)
				{
					float halfWidth = orthographicHalfHeight * aspect;
					return Matrix4x4.Ortho(-halfWidth, halfWidth, -orthographicHalfHeight, orthographicHalfHeight, near, far);
				}
				return Matrix4x4.Perspective(fov, aspect, near, far);
			}
			set { projectionOverride = value; }
		}

		/// <summary>
		/// Internal and always derived from the transform here; in Unity it is public and can be
		/// overridden.
		/// </summary>
		internal Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 cameraToWorld = Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f, 1f, -1f));
				return cameraToWorld.inverse;
			}
		}

		/// <summary>
		/// Only counts the call; Unity's Render draws the camera's view into its target.
		/// </summary>
		public void Render() { RenderCount++; }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint(position);
			Vector3 ndc = projectionMatrix.MultiplyPoint(view);
			return new Vector3((ndc.x + 1f) * 0.5f, (ndc.y + 1f) * 0.5f, -view.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 viewport = WorldToViewportPoint(position);
			return new Vector3(viewport.x * pixelWidth, viewport.y * pixelHeight, viewport.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 inverseProjection = projectionMatrix.inverse;
			float x = position.x * 2f - 1f, y = position.y * 2f - 1f;
			Vector3 nearPoint = inverseProjection.MultiplyPoint(new Vector3(x, y, -1f));
			Vector3 farPoint = inverseProjection.MultiplyPoint(new Vector3(x, y, 1f));
			Vector3 view;
			float span = farPoint.z - nearPoint.z;
			if (Math.Abs(span) < 1e-12f) view = new Vector3(nearPoint.x, nearPoint.y, -position.z);
			else view = nearPoint + (farPoint - nearPoint) * ((-position.z - nearPoint.z) / span);
			return worldToCameraMatrix.inverse.MultiplyPoint(view);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		}

		public Ray ScreenPointToRay(Vector3 pos)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
			Vector3 far = ScreenToWorldPoint(new Vector3(pos.x, pos.y, farClipPlane));
			return new Ray(near, far - near);
		}

		internal bool SeesBounds(Bounds bounds)
		{
			Matrix4x4 m = projectionMatrix * worldToCameraMatrix;
			for (int plane = 0; plane < 6; plane++)
			{
				int row = plane / 2;
				float sign = plane % 2 == 0 ? 1f : -1f;
				float a = m[3, 0] + sign * m[row, 0], b = m[3, 1] + sign * m[row, 1], c = m[3, 2] + sign * m[row, 2], d = m[3, 3] + sign * m[row, 3];
				Vector3 center = bounds.center, extents = bounds.extents;
				float reach = Math.Abs(a) * extents.x + Math.Abs(b) * extents.y + Math.Abs(c) * extents.z;
				if (a * center.x + b * center.y + c * center.z + d + reach < 0f) return false;
			}
			return true;
		}
	}
}
