// Stands in for the engine's RenderTexture and RenderTextureFormat: a target nothing is drawn into; only its settings are kept.
namespace UnityEngine
{
	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		RGB565 = 4,
		ARGB4444 = 5,
		ARGB1555 = 6,
		Default = 7,
	}

	public sealed class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			texWidth = width;
			texHeight = height;
			this.depth = depth;
			this.format = format;
			name = string.Empty;
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		public static RenderTexture active { get; set; }

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			// Unity may hand back a pooled texture, but this stub always builds a new one, and
			// ReleaseTemporary keeps nothing.
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
		}

		public bool Create() { return true; }
		public void Release() { }
		public void DiscardContents() { }
	}
}
