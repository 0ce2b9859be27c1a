using UnityEngine;

public class BoundsObject : MonoBehaviour {

	/// <summary>
	/// Defines the used bounds.
	/// </summary>
	public enum BoundsCalculation
	{
		/// <summary>
		/// Bound calculated by all own or child MeshRenderers.
		/// </summary>
		AllRenderers,

		/// <summary>
		/// Bounds of the own MeshRenderer.
		/// </summary>
		MainRenderer,

		/// <summary>
		/// Bounds of the given MeshRenderers.
		/// </summary>
		SelectedRenderers,

		/// <summary>
		/// Bound calculated by own collider component.
		/// </summary>
		MainCollider,

		/// <summary>
		/// Bounds of the given BoundsObjects.
		/// </summary>
		BoundsObjects,

		/// <summary>
		/// Bounds set in the inspector.
		/// </summary>
		BoundsRelative
	}
    
	/// <summary>
	/// Mode of evaluating the bounds.
	/// </summary>
	public BoundsCalculation boundsMode;

	/// <summary>
	/// MeshRenderer to complete bounds with.
	/// </summary>
	public MeshRenderer[] renderers;

	/// <summary>
	/// Components with BoundsObject component to complete bounds with.
	/// </summary>
	public BoundsObject[] boundsObjects;

	/// <summary>
	/// Margin arround the bounds.
	/// </summary>
	public Margin margin = new Margin();

	/// <summary>
	/// Bounds to be used in case boundsMode is BoundsRelative.
	/// </summary>
	public Bounds bounds;

	/// <summary>
	/// Is this BoundsObject intialized yet?
	/// </summary>
	private bool isInitialized = false;

	/// <summary>
	/// Offset between transform's position and its bounds.
	/// </summary>
	private Vector3 transformOffset;

	/// <summary>
	/// Calculated bounds.
	/// </summary>
	private Bounds boundsCalculated;

	/// <summary>
	/// MeshRenderer component.
	/// </summary>
	Renderer rendererThis;
	
	/// <summary>
	/// Collider component.
	/// </summary>
	Collider colliderThis;

	/// <summary>
	/// Gets the calculated bounds of this object.
	/// </summary>
	/// <value>The bounds.</value>
	public Bounds Bounds { 
		get
		{
			// Recalculated on every read, so the bounds follow movement; the margin is applied to
			// each fresh result.
			CalculateBounds();
			return boundsCalculated;
		}
	}

	/// <summary>
	/// Gets the last transform offset.
	/// </summary>
	/// <value>The transform offset last.</value>
	public Vector3 TransformOffsetLast {
				get
		{
			// Uses the last calculated bounds without recalculating them; z is dropped so the
			// offset is planar.
			transformOffset = transform.position - boundsCalculated.center;
			transformOffset.z = 0;
			return transformOffset;
		}
	}

	/// <summary>
	/// Gets transform offset from the object's position to its bounds center.
	/// </summary>
	/// <value>The transform offset.</value>
	public Vector3 TransformOffset
	{ 
		get
		{
			CalculateBounds();
			// Default bounds mean nothing has been computed, for example an AllRenderers object
			// without renderers, and a zero offset is returned.
			if (boundsCalculated != default(Bounds))
			{
				transformOffset = transform.position - boundsCalculated.center;
				transformOffset.z = 0;
				return transformOffset;
			}
			else
			{
				return Vector3.zero;
			}
			
		}
	}

	/// <summary>
	/// Gets the MeshRenderer component.
	/// </summary>
	/// <value>The renderer.</value>
	public Renderer Renderer
	{
		get
		{
			if (rendererThis == null)
			{
				rendererThis = GetComponent<Renderer>();
			}
			return rendererThis;
		}
	}

	/// <summary>
	/// Gets the Collider component.
	/// </summary>
	/// <value>The collider.</value>
	public Collider Collider
	{
		get
		{
			if (colliderThis == null)
			{
				colliderThis = GetComponent<Collider>();
			}
			return colliderThis;
		}
	}

	/// <summary>
	/// Use Start to set initial values.
	/// </summary>
	protected virtual void Start()
	{
		Init();
	}

	/// <summary>
	/// Initialize this BoundsObject.
	/// </summary>
	public void Init()
	{
		if (!isInitialized)
		{
			InitRenderers();
			CalculateBounds();
			isInitialized = true;
		}
	}

	/// <summary>
	/// Calculates the bounds into the boundsCalculated field.
	/// </summary>
	protected virtual void CalculateBounds()
	{
		switch(boundsMode)
		{
			case BoundsCalculation.MainRenderer:
				if (Renderer != null)
				{
					boundsCalculated = Renderer.bounds;
				}
				break;
			case BoundsCalculation.AllRenderers:
				boundsCalculated = ParkingGame.Util.CalculateObjectBounds(gameObject);
				break;
			case BoundsCalculation.SelectedRenderers:
				boundsCalculated = ParkingGame.Util.CalculateObjectBounds(renderers);
				break;
			case BoundsCalculation.MainCollider:
				if (Collider != null)
				{
					boundsCalculated = Collider.bounds;
				}
				break;
			case BoundsCalculation.BoundsObjects:
				boundsCalculated = CalculateTotalBoundsObjects();
				break;
			case BoundsCalculation.BoundsRelative:
				// The centre is offset by world position only, not rotated. The size is scaled by
				// lossyScale. Example: size (2,1,0) with lossyScale (3,3,1) gives (6,3,0).
				boundsCalculated = new Bounds(bounds.center + transform.position, Vector3.Scale(bounds.size, transform.lossyScale));
				break;
		}
		if (margin != null)
		{
			ModifyByMargin();
		}
	}

	/// <summary>
	/// Calculates the bounds as combination of the given BoundsObject objects.
	/// </summary>
	/// <returns>The bounds combined of the objects.</returns>
	private Bounds CalculateTotalBoundsObjects()
	{
		Bounds totalBounds = new Bounds();
		if (boundsObjects.Length > 0)
		{
			// Starts from the first object's bounds so the origin is not pulled into the union.
			totalBounds = new Bounds(boundsObjects[0].Bounds.center, boundsObjects[0].Bounds.size);
			for(int i = 1; i < boundsObjects.Length; i++)
			{
				totalBounds.Encapsulate(boundsObjects[i].Bounds);
			}
		}
		return totalBounds;
	}

	/// <summary>
	/// Modifies the bounds by the given margin.
	/// </summary>
	private void ModifyByMargin()
	{
		// Example: left 2, right 0 shifts the centre x by +1 and grows size x by 2. z is
		// untouched.
		boundsCalculated.center += new Vector3((margin.marginLeft - margin.marginRight)/2, (margin.marginTop - margin.marginBottom)/2, 0);
		boundsCalculated.size += new Vector3(margin.marginLeft + margin.marginRight, margin.marginTop + margin.marginBottom, 0);
	}

	/// <summary>
	/// Initializes the renderers if this object is not initialized yet.
	/// </summary>
	private void InitRenderers()
	{
		if (boundsMode == BoundsCalculation.AllRenderers)
		{
			// In AllRenderers mode the inspector list is ignored and cleared.
			renderers = null;
		}
	}
}
