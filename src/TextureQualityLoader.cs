/*
 * On Awake, fills each listed material's main texture from Resources and, when the shader has an
 * _AlphaTex property, its alpha texture too. High- or low-resolution paths are chosen by device.
 * Materials that already have a main texture are left alone, null entries are skipped, and
 * isEnabled set to false skips all loading.
 */
using UnityEngine;

public class TextureQualityLoader : MonoBehaviour {
	
	[System.Serializable]
	public class MaterialData {
		public Material material;
		public string pathHiResAndroid_alpha;
		public string pathHiResAndroid_no_alpha;
		public string pathLowResAndroid_alpha;
		public string pathLowResAndroid_no_alpha;
	}

	public MaterialData[] materialData;
	public bool isEnabled = true;
	public bool clearOnDestroy = true;

	void Awake() {

		if (!isEnabled) {return;}
		
		bool highQuality = false;
		
		// High quality needs an HD screen or a longest side over 960 pixels, and also must pass
		// the low-memory check with 512; e.g. 1280x720 qualifies unless memory is low, while
		// 960x640 qualifies only if IsScreenHD is true.
		if ((ParkingGame.Util.IsScreenHD() || Mathf.Max(Screen.width, Screen.height) > 960) && (!ParkingGame.Util.IsLoMemory(512))) {
			highQuality = true;
		}
		
		for (int i = 0; i < materialData.Length; i++) {
			if (materialData[i] == null) {continue;}
			if (materialData[i].material.mainTexture == null) {
			if (highQuality) {
					materialData[i].material.mainTexture = Resources.Load(materialData[i].pathHiResAndroid_no_alpha, typeof (Texture2D)) as Texture2D;
					if (materialData[i].material.HasProperty("_AlphaTex")) {
						materialData[i].material.SetTexture("_AlphaTex", Resources.Load(materialData[i].pathHiResAndroid_alpha, typeof (Texture2D)) as Texture2D);
					}
					
				} else {
					materialData[i].material.mainTexture = Resources.Load(materialData[i].pathLowResAndroid_no_alpha, typeof (Texture2D)) as Texture2D;
					
					if (materialData[i].material.HasProperty("_AlphaTex")) {
						materialData[i].material.SetTexture("_AlphaTex", Resources.Load(materialData[i].pathLowResAndroid_alpha, typeof (Texture2D)) as Texture2D);
					}
				}
			}
		}
	}

}
