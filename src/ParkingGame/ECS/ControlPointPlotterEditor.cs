using UnityEngine;

namespace ParkingGame.ECS
{
	/// <summary>
	/// Editor plotter base: a group component whose children carry point components.
	/// </summary>
	[ExecuteInEditMode]
	public class ControlPointPlotterEditor<TGroup, TPoint> : MonoBehaviour
		where TGroup : MonoBehaviour
		where TPoint : MonoBehaviour
	{
	}
}
