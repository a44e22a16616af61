// Stands in for the engine's Texture and its modes (FilterMode, TextureWrapMode, TextureFormat): a size and settings kept.
namespace UnityEngine
{
	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear,
	}

	public enum TextureWrapMode
	{
		Repeat,
		Clamp,
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		ARGB32 = 5,
	}

	public class Texture : Object
	{
		protected int texWidth, texHeight;

		public int width { get { return texWidth; } }
		public int height { get { return texHeight; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}
}
