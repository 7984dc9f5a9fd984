// Engine stand-in: UnityEngine.UI.RawImage (texture, uvRect).
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		private Texture m_Texture;

		[SerializeField]
		private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture
		{
			get { return m_Texture; }
			set
			{
				if (m_Texture == value)
				{
					return;
				}
				m_Texture = value;
				SetVerticesDirty();
				SetMaterialDirty();
			}
		}

		public Rect uvRect
		{
			get { return m_UVRect; }
			set
			{
				if (m_UVRect.Equals(value))
				{
					return;
				}
				m_UVRect = value;
				SetVerticesDirty();
			}
		}

		/// <summary>The texture, or the white texture when there is none.</summary>
		public override Texture mainTexture
		{
			get { return m_Texture != null ? m_Texture : base.mainTexture; }
		}
	}
}
