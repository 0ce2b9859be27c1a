/*
 * Serializable settings for one animation step. animationType picks the property that is tweened:
 * position, scale, rotation, sprite color or alpha, or font color or alpha. Each property has a
 * from and a to value, each paired with a type that chooses between the stored value and the
 * object's current one. ease shapes the motion between the two ends. Only the fields that match
 * animationType apply, and the rest keep their defaults.
 */
using UnityEngine;

[System.Serializable]
public class AnimationData {
	public enum AnimationType {
		Move,
		Scale,
		Rotate,
		exSpriteColor,
		exSpriteAlpha,
		exSpriteFontColor,
		exSpriteFontAlpha
	}

	public enum PositionType {
		LocalPosition,
		CurrentPosition,
		ScreenEdgeInside,
		ScreenEdgeOutside,
		RelativeVector // moves by vector relative to current position.
	}

	public enum ScaleType {
		LocalScale,
		CurrentScale,
		RelativeScale
	}

	public enum RotationType {
		LocalRotation,
		CurrentRotation
	}

	public enum ColorType {
		Color,
		CurrentColor
	}

	public enum AlphaType {
		Alpha,
		CurrentAlpha
	}

	public AnimationType animationType;

	public bool isUsed;

	public Ease ease = Ease.EaseOutExpo;

	public PositionType positionFromType;
	public Vector3 positionFrom = Vector3.zero;

	/// <summary>
	/// Screen edge and margin used for the start point when positionFromType is one of the
	/// ScreenEdge types; positionToEdge and edgeMarginTo do the same for the end point.
	/// </summary>
	public ScreenEdgePosition positionFromEdge;


	public Vector2 edgeMarginFrom = new Vector2(0, 0);

	public PositionType positionToType;
	public Vector3 positionTo = Vector3.zero;


	public ScreenEdgePosition positionToEdge;


	public Vector2 edgeMarginTo = new Vector2(0, 0);

	public bool compensateLocalPosition = false;

	public ScaleType scaleFromType;
	public Vector3 scaleFrom = Vector3.one;
	public ScaleType scaleToType;
	public Vector3 scaleTo = Vector3.one;

	public RotationType rotationFromType;
	public Vector3 rotationFrom = Vector3.zero;
	public RotationType rotationToType;
	public Vector3 rotationTo = Vector3.zero;

	public ColorType colorFromType;
	public Color colorFrom = Color.white;
	public ColorType colorToType;
	public Color colorTo = Color.white;
	public ColorType fontColorFromType;
	/// <summary>
	/// Font colors and font alphas keep separate top and bottom values at each end of the
	/// animation.
	/// </summary>
	public Color fontColorFromTop = Color.white;
	public Color fontColorFromBot = Color.white;
	public ColorType fontColorToType;
	public Color fontColorToTop = Color.white;
	public Color fontColorToBot = Color.white;


	public AlphaType alphaFromType;
	public float alphaFrom = 0.0f;
	public AlphaType alphaToType;
	public float alphaTo = 1.0f;
	public AlphaType fontAlphaFromType;
	public float fontAlphaFromTop = 0.0f;
	public float fontAlphaFromBot = 0.0f;
	public AlphaType fontAlphaToType;
	public float fontAlphaToTop = 1.0f;
	public float fontAlphaToBot = 1.0f;

	public Material material;
}
