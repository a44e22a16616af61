using UnityEngine;

/// <summary>
/// Reads the light that reaches a point from above, as an RGB vector.
/// </summary>
public static class LightProbeUtil
{
	/// <summary>
	/// The light from the up direction at the position. Light probes are only set with a Pro
	/// licence (see TELRIRELLoadingState), which this build has not, so the light there is the
	/// scene's ambient light.
	/// </summary>
	public static Vector3 SampleLightProbesUp(Vector3 position, Renderer renderer)
	{
		Color ambient = RenderSettings.ambientLight;
		return new Vector3(ambient.r, ambient.g, ambient.b);
	}
}
