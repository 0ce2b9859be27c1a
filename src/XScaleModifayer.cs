/*
 * Scales the object uniformly so its width from PreviewScreenUtil.getObjectBounds equals XMaxSize
 * percent of the screen width. This runs at Awake and on every FixedUpdate unless
 * calulateStartOnly is set.
 */
using UnityEngine;

public class XScaleModifayer : MonoBehaviour {

	public bool scaleDownOnly;
	public float XMaxSize = 10;
	public bool calulateStartOnly;
	// Use this for initialization
	void Awake () {
		Calculate ();
	}
	
	void FixedUpdate () {
	
		if (!calulateStartOnly)
		{
			Calculate();
		}
	}

	public void Calculate()
	{
		Rect objSize = PreviewScreenUtil.getObjectBounds(gameObject);

		// Example: a screen width of 800 with XMaxSize 10 gives 80.
		float maxSize = Screen.width / 100f * XMaxSize;
		
		// With scaleDownOnly set, objects already narrower than the limit are left as they are.
		if (!((objSize.width < maxSize) && scaleDownOnly))
		{
			float multiply = maxSize / objSize.width;
			
			// The whole localScale is multiplied, so all three axes change.
			transform.localScale = transform.localScale * multiply;
		}
	}
}
