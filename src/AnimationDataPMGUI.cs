/*
 * Serializable settings record for one UI tween. It holds an animation kind, from/to modes and
 * values for move, scale, rotate, colour and alpha, a material and an easing curve, and it has no
 * logic of its own.
 */
using UnityEngine;
using EasePMGUI = Ease;

[System.Serializable]
public class AnimationDataPMGUI 
{
	public enum AnimationType
	{
		Move, Scale, Rotate,
	}
	public enum PositionType
	{
		LocalPosition, CurrentPosition, ScreenEdgeInside, ScreenEdgeOutside, RelativeVector,
	}
	public enum ScaleType
	{
		LocalScale, CurrentScale, RelativeScale,
	}
	public enum RotationType
	{
		LocalRotation, CurrentRotation,
	}
	public enum ColorType
	{
		Color, CurrentColor,
	}
	public enum AlphaType
	{
		Alpha, CurrentAlpha,
	}

	

	/// <summary>
	/// Has values only for Move, Scale and Rotate; the colour and alpha groups below have no
	/// matching value in this enum.
	/// </summary>
	public AnimationType animationType;
	
	public bool isUsed;

	#region Move
	public PositionType positionFromType; 
	public Vector3 positionFrom;
	public ScreenEdgePosition positionFromEdge;
	public Vector2 edgeMarginFrom;
	public PositionType positionToType; 
	public Vector3 positionTo;
	public ScreenEdgePosition positionToEdge;
	public Vector2 edgeMarginTo;
	public bool compensateLocalPosition;
	#endregion

	#region Scale
	public ScaleType scaleFromType;
	/// <summary>
	/// Both scale ends default to Vector3.one, unlike the position and rotation vectors, which
	/// default to zero.
	/// </summary>
	public Vector3 scaleFrom = Vector3.one;
	public ScaleType scaleToType;
	public Vector3 scaleTo = Vector3.one;
	#endregion

	#region Rotate
	public RotationType rotationFromType;
	public Vector3 rotationFrom;
	public RotationType rotationToType;
	public Vector3 rotationTo;
	#endregion

	#region Color
	public ColorType colorFromType;
	public Color colorFrom = Color.white;
	public ColorType colorToType;
	public Color colorTo = Color.white;
	#endregion

	#region Alpha
	public AlphaType alphaFromType;
	public float alphaFrom = 0;
	public AlphaType alphaToType;
	public float alphaTo = 1; //Opaque
	#endregion

	public Material material;


	public EasePMGUI ease = EasePMGUI.EaseOutExpo;
}
