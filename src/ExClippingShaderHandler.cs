/*
 * Two frames after this component wakes, it scans every loaded renderer whose shared material uses
 * the ex2D alpha-blended clipping shader. For each one it loads a separate alpha texture from
 * Resources and assigns it to the material's _AlphaTex slot. The alpha path comes from a
 * TextureQualityLoader on the same object when one is present, and otherwise from a fixed atlas
 * folder layout. Shared materials are edited, so every renderer that uses an edited material shows
 * the change.
 */
using System.Collections;
using System.Linq;
using ParkingGame;
using UnityEngine;

public class ExClippingShaderHandler : MonoBehaviour
{
	private TextureQualityLoader textureQualityLoader;

	private void Awake()
	{
		textureQualityLoader = GetComponent<TextureQualityLoader>();
		// The coroutine is started by its name string, so this string must match the method's
		// name.
		StartCoroutine("SetTextures");
	}

	private IEnumerator SetTextures()
	{
		// Waits two frames before scanning, so renderers and materials created in those frames are
		// included.
		yield return StartCoroutine(ParkingGame.Util.WaitForFrames(2));
		Renderer[] renderers = Object.FindObjectsOfType(typeof(Renderer)) as Renderer[];
		Shader exClippingMaterial = Shader.Find("ex2D/Alpha Blended (Clipping)");
		string alpha_texture = string.Empty;
		foreach (Renderer renderer in renderers)
		{
			if (!(renderer.sharedMaterial != null) || !(renderer.sharedMaterial.shader == exClippingMaterial))
			{
				continue;
			}
			Texture mainTexture = renderer.sharedMaterial.mainTexture;
			if (!(mainTexture != null))
			{
				continue;
			}
			// Without a loader the path follows the atlas layout: a main texture named "Cars"
			// gives "2D/Atlases/Cars/Cars_alpha".
			alpha_texture = ((!(textureQualityLoader != null)) ? ("2D/Atlases/" + renderer.sharedMaterial.mainTexture.name + "/" + renderer.sharedMaterial.mainTexture.name + "_alpha") : GetAlphaTexturePath(mainTexture.name));
			Texture2D texture2D = Resources.Load(alpha_texture, typeof(Texture2D)) as Texture2D;
			// Renderers are skipped when no alpha texture loads or when the material has no
			// _AlphaTex slot to receive one.
			if (!(texture2D != null) || !renderer.sharedMaterial.HasProperty("_AlphaTex"))
			{
				continue;
			}
			if (renderer.sharedMaterial.HasProperty("_HasAlphaChannel"))
			{
				renderer.sharedMaterial.SetFloat("_HasAlphaChannel", 0f);
			}
			renderer.sharedMaterial.SetTexture("_AlphaTex", texture2D);
		}
	}

	/// <summary>
	/// Matches by suffix, so the first loader entry whose path ends with the name wins. Low-res
	/// entries are searched before hi-res ones, and an empty string is returned when neither
	/// matches.
	/// </summary>
	public string GetAlphaTexturePath(string noAlphaTextureName)
	{
		TextureQualityLoader.MaterialData materialData = (from matData in textureQualityLoader.materialData
			where matData.pathLowResAndroid_no_alpha.EndsWith(noAlphaTextureName)
			select matData).FirstOrDefault();
		if (materialData != null)
		{
			return materialData.pathLowResAndroid_alpha;
		}
		materialData = (from matData in textureQualityLoader.materialData
			where matData.pathHiResAndroid_no_alpha.EndsWith(noAlphaTextureName)
			select matData).FirstOrDefault();
		if (materialData != null)
		{
			return materialData.pathHiResAndroid_alpha;
		}
		return string.Empty;
	}
}
