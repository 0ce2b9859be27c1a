/*
 * Base edit-mode component for placing level objects, holding grid, rotation and height snapping
 * settings. Snap writes the value from CalculateGroundOffset into the local y, and subclasses
 * override that method to choose how an object rests on the road.
 */
using UnityEngine;
using ParkingGame.Levels;

namespace ParkingGame
{
	[ExecuteInEditMode]
	public class MovementHelper : MonoBehaviour
	{
		[SerializeField] float gridSizeLocal = 0.01f;
		public static float rotationStep = 1f;
		public string parentTagName;
		public bool setInHierarchy = true;
		public bool snapRotation = true;
		public bool snapHeight = true;

		public float GridSize { get { return gridSizeLocal; } set { gridSizeLocal = value; } }
		/// <summary>
		/// Setting RotationY changes only the y Euler angle of the local rotation, keeping x and z.
		/// </summary>
		public float RotationY { get { return rotationY; } set { rotationY = value; var eulers = transform.localRotation.eulerAngles; eulers.y = value; transform.localRotation = Quaternion.Euler(eulers); } }

		protected Vector3 rendererAnchorOffset;
		protected Renderer usedRenderer;
		private Vector3 prevPositionLocal;
		private Vector3 prevPosition;
		private Quaternion prevRotation;
		private Vector3 prevScale;
		public float rotationY;
		private float prevRotationY;

		private LevelElement levelElement;

		public void Snap()
		{
			var localPosition = transform.localPosition;
			localPosition.y = CalculateGroundOffset();
			transform.localPosition = localPosition;
		}

		private float Round(float input, float step)
		{
			if (step != 0)
				return step * Mathf.Round(input / step);
			else
				return 0f;
		}

		/// <summary>
		/// Returns the road's y plus the renderer's half height and rendererAnchorOffset.y; without
		/// a renderer it returns the road's y, and without a road it returns the current local y.
		/// </summary>
		protected virtual float CalculateGroundOffset()
		{
			Debug.Log("CALC");
			if ((GetComponent<Renderer>() != null) && (Road.Instance != null))
			{
				return Road.Instance.transform.position.y + 
					GetComponent<Renderer>().bounds.extents.y + 
					rendererAnchorOffset.y;
			}
			
			if (Road.Instance != null)
			{
				return Road.Instance.transform.position.y;
			}

			var pos = transform.localPosition;
			return pos.y;
		}
	}
}
