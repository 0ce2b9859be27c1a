/*
 * Scrolls the shared water material's main texture offset every physics step. The per-step offset
 * eases toward a target whose x is negated whenever the step comes within 0.00001 of it, so the
 * horizontal drift keeps reversing. Because the material is shared, every renderer using it
 * scrolls.
 */
using UnityEngine;

namespace NORMENO
{
	public class WaterScript : MonoBehaviour {

		public Vector2 deltaOffset = new Vector2(0.0005f, -0.0005f) ;

		private Material waterMaterial;
		private Vector2 textureOffset;
		private Vector2 targetDeltaOffset;

		void Awake () {
			waterMaterial = GetComponent<Renderer> ().sharedMaterial;
			textureOffset = Vector2.zero;
			targetDeltaOffset = deltaOffset;
		}

		void FixedUpdate () {
			waterMaterial.mainTextureOffset = textureOffset ;
			textureOffset += deltaOffset;
			deltaOffset = Vector2.Lerp (deltaOffset, targetDeltaOffset, Time.deltaTime);

			if (Vector2.Distance (deltaOffset, targetDeltaOffset) < 0.00001f) {
				targetDeltaOffset.x = -targetDeltaOffset.x;
			}
		}
	}
}
