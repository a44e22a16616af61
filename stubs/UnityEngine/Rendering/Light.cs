// Stands in for the engine's Light, LightmapSettings, LightmapData and LightProbes: lighting settings kept, nothing lit.
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
	}

	public sealed class LightProbes : Object
	{
	}

	public sealed class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
		public static LightProbes lightProbes { get; set; }
	}
}
