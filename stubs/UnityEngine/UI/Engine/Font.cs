// Engine stand-in: UnityEngine.Font and FontStyle. A font is only a named asset; no glyphs are loaded.
namespace UnityEngine
{
	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	public sealed class Font : Object
	{
		public Font()
		{
		}

		public Font(string name)
		{
			this.name = name;
		}
	}
}
