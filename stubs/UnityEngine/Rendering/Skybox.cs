// Stands in for the engine's Skybox: a camera's own sky material, kept.
namespace UnityEngine
{
	public sealed class Skybox : Behaviour
	{
		public Material material { get; set; }
	}
}
