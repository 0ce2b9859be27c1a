// Stand-in for the Unity engine: layer masks, with a small fixed table of the layer names (Unity's built-in ones and the game's).
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names =
		{
			"Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			"TrafficCar", "Camera", "GUI", "GUIInvisible", "IgnoreVehicleCollisions", "LinesPassingNotAllowed", "Crossroad", "Vehicle"
		};

		int mask;

		public int value { get { return mask; } set { mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask result;
			result.mask = intVal;
			return result;
		}

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < names.Length; i++)
				if (names[i] != null && names[i] == layerName) return i;
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int result = 0;
			foreach (string layerName in layerNames)
			{
				int layer = NameToLayer(layerName);
				if (layer >= 0) result |= 1 << layer;
			}
			return result;
		}
	}
}
