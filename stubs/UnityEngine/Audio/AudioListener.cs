// Stands in for the engine's AudioListener: the ear of the scene; nothing is heard.
namespace UnityEngine
{
	public sealed class AudioListener : Behaviour
	{
	}
}
