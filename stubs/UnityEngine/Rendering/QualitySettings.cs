// Stands in for the engine's QualitySettings: kept values only.
namespace UnityEngine
{
	public sealed class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}
}
