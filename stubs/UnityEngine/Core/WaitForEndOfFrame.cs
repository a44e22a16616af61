// Stand-in for the engine's WaitForEndOfFrame: resumes a coroutine at the end of the frame.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
