// Stands in for the engine's TextEditor: the edit state of a text field (its content and cursor), pasting from GUIUtility.systemCopyBuffer.
namespace UnityEngine
{
	public class TextEditor
	{
		public GUIContent content { get; set; } = new GUIContent();
		public int pos { get; set; }
		public int selectPos { get; set; }

		/// <summary>Puts the clipboard's text in place of the selection.</summary>
		public bool Paste()
		{
			string clip = GUIUtility.systemCopyBuffer;
			if (string.IsNullOrEmpty(clip))
			{
				return false;
			}
			string text = content.text ?? string.Empty;
			int start = System.Math.Clamp(System.Math.Min(pos, selectPos), 0, text.Length);
			int end = System.Math.Clamp(System.Math.Max(pos, selectPos), 0, text.Length);
			content.text = text.Substring(0, start) + clip + text.Substring(end);
			pos = selectPos = start + clip.Length;
			return true;
		}
	}
}
