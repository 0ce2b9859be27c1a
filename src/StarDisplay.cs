/*
 * Shows a title and a "count/max" star label whose colours can fade with Opacity. Awake stores the
 * fonts' default colours, and ResetColor and ApplyOpacity always work from those stored colours.
 */
using UnityEngine;

public class StarDisplay : MonoBehaviour
{
	//------------------PROPERTIES------------------
	public exSpriteFont titleFont;
	public exSpriteFont starCountFont;
	private float opacity = 1.0f;

	/// <summary>
	/// Also renames the GameObject to the title, except for null or empty values. Without a title
	/// font, reading gives an empty string.
	/// </summary>
	public string Title{
		set{
			if (titleFont != null){
				titleFont.text = value;
			}
			
			if (!string.IsNullOrEmpty(value)){
				gameObject.name = value;
			}
		}
		get{
			if (titleFont != null){
				return titleFont.text;
			}
			else return string.Empty;
		}
	}

	/// <summary>
	/// Each setter rebuilds the label with the other field's current value, so they can be set in
	/// either order. For example, count 5 with max 12 shows "5/12".
	/// </summary>
	public int StarCount{
		set{
			starCountFont.text = value.ToString() + "/" + starMax.ToString();
			starCount = value;
		}
		get{
			return starCount;
		}
	}

	public int StarMax{
		set{
			starCountFont.text = starCount.ToString() + "/" + value.ToString();
			starMax = value;
		}
		get{
			return starMax;
		}
	}

	public float Opacity{
		set{
			// Values outside 0..1 are clamped, so 1.5 gives full opacity.
			opacity = Mathf.Clamp01(value);
			ApplyOpacity();
		}
		get{
			return opacity;
		}
	}

	//------------------INTERNAL PROPERTIES------------------
	private Color[] defaultTitleColors;
	private Color[] defaultCountColors;
	private int starCount;
	private int starMax;


	//------------------DEFAULT METHODS------------------
	private void  Awake()
	{
		if (titleFont != null){
			// titleFont is optional and is checked everywhere, but starCountFont is used without a
			// check.
			defaultTitleColors = new Color[] { titleFont.botColor, titleFont.topColor };
		}
		defaultCountColors = new Color[] { starCountFont.botColor, starCountFont.topColor };
    }


	//------------------INTERNAL METHODS------------------
	public void ResetColor()
	{
		if (titleFont != null){
			titleFont.botColor = defaultTitleColors[0];
			titleFont.topColor = defaultTitleColors[1];
		}
		
		starCountFont.botColor = defaultCountColors[0];
		starCountFont.topColor = defaultCountColors[1];
	}

	private void ApplyOpacity()
	{
		if (titleFont != null){
			titleFont.botColor = SetOpacityPercentage(defaultTitleColors[0], Opacity);
			titleFont.topColor = SetOpacityPercentage(defaultTitleColors[1], Opacity);
		}
		
		starCountFont.botColor = SetOpacityPercentage(defaultCountColors[0], Opacity);
		starCountFont.topColor = SetOpacityPercentage(defaultCountColors[1], Opacity);
	}

	/// <summary>
	/// Scales the colour's alpha. A default alpha of 0.8 at opacity 0.5 gives 0.4. The base is
	/// always the stored default, so repeated sets do not compound.
	/// </summary>
	private Color SetOpacityPercentage(Color col, float opacity)
	{
		col.a = opacity * col.a;
		return col;
	}
}
