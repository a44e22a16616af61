// Stands in for the engine's GUIContent: text, image and tooltip of a control.
namespace UnityEngine
{
	public class GUIContent
	{
		public static readonly GUIContent none = new GUIContent();

		public GUIContent()
		{
			text = string.Empty;
			tooltip = string.Empty;
		}

		public GUIContent(string text) : this()
		{
			this.text = text;
		}

		public GUIContent(Texture image) : this()
		{
			this.image = image;
		}

		public string text { get; set; }
		public Texture image { get; set; }
		public string tooltip { get; set; }
	}
}
