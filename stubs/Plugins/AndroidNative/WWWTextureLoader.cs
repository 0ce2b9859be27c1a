// Stand-in for the Android-native plugin: downloads a texture from a URL and hands it to OnLoad.
using System;
using System.Collections;
using UnityEngine;

public class WWWTextureLoader : MonoBehaviour
{
	public event Action<Texture2D> OnLoad;

	public static WWWTextureLoader Create()
	{
		return new GameObject("WWWTextureLoader").AddComponent<WWWTextureLoader>();
	}

	/// <summary>
	/// OnLoad gets the texture, or null where the download failed. The loader removes itself
	/// afterwards.
	/// </summary>
	public void LoadTexture(string url)
	{
		StartCoroutine(Load(url));
	}

	IEnumerator Load(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
		if (OnLoad != null)
		{
			OnLoad(texture);
		}
		Destroy(gameObject);
	}
}
