// Stands in for the engine's LayerMask: the built-in layers and the game's own layers by name.
namespace UnityEngine
{
	public struct LayerMask
	{
		// Built-in layers 0-7, then the game's layers from 8 on.
		static readonly string[] names =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"GUI", "Character", "PCName", "Ragdoll", "APControl", "Treasure", "Boss", "Boundary",
			"blurplane", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		};

		public int value { get; set; }

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }

		public static int NameToLayer(string layerName)
		{
			if (!string.IsNullOrEmpty(layerName))
			{
				for (int i = 0; i < names.Length; i++)
				{
					if (names[i] == layerName)
					{
						return i;
					}
				}
			}
			return -1;
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < names.Length ? names[layer] : string.Empty;
		}
	}
}
