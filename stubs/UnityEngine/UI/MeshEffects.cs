// Engine stand-in: UnityEngine.UI mesh effects (IMeshModifier, BaseMeshEffect, Shadow, Outline). They keep their
// settings and edit a VertexHelper when called; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface IMeshModifier
	{
		void ModifyMesh(VertexHelper verts);
	}

	[ExecuteInEditMode]
	public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
	{
		[System.NonSerialized]
		private Graphic m_Graphic;

		protected Graphic graphic
		{
			get
			{
				if (m_Graphic == null)
				{
					m_Graphic = GetComponent<Graphic>();
				}
				return m_Graphic;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (graphic != null)
			{
				graphic.SetVerticesDirty();
			}
		}

		protected override void OnDisable()
		{
			if (graphic != null)
			{
				graphic.SetVerticesDirty();
			}
			base.OnDisable();
		}

		protected override void OnDidApplyAnimationProperties()
		{
			if (graphic != null)
			{
				graphic.SetVerticesDirty();
			}
			base.OnDidApplyAnimationProperties();
		}

		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		private const float kMaxEffectDistance = 600f;

		[SerializeField]
		private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

		[SerializeField]
		private Vector2 m_EffectDistance = new Vector2(1f, -1f);

		[SerializeField]
		private bool m_UseGraphicAlpha = true;

		public Color effectColor
		{
			get { return m_EffectColor; }
			set
			{
				m_EffectColor = value;
				if (graphic != null)
				{
					graphic.SetVerticesDirty();
				}
			}
		}

		public Vector2 effectDistance
		{
			get { return m_EffectDistance; }
			set
			{
				value.x = Mathf.Clamp(value.x, -kMaxEffectDistance, kMaxEffectDistance);
				value.y = Mathf.Clamp(value.y, -kMaxEffectDistance, kMaxEffectDistance);
				m_EffectDistance = value;
				if (graphic != null)
				{
					graphic.SetVerticesDirty();
				}
			}
		}

		public bool useGraphicAlpha
		{
			get { return m_UseGraphicAlpha; }
			set
			{
				m_UseGraphicAlpha = value;
				if (graphic != null)
				{
					graphic.SetVerticesDirty();
				}
			}
		}

		/// <summary>
		/// Copies verts[start..end) to the end of the list, then turns the originals into the shadow: moved by (x, y)
		/// and coloured (alpha times the vertex alpha when useGraphicAlpha).
		/// </summary>
		protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			int neededCapacity = verts.Count + end - start;
			if (verts.Capacity < neededCapacity)
			{
				verts.Capacity = neededCapacity;
			}
			for (int i = start; i < end; ++i)
			{
				UIVertex vt = verts[i];
				verts.Add(vt);

				Vector3 v = vt.position;
				v.x += x;
				v.y += y;
				vt.position = v;
				Color32 newColor = color;
				if (m_UseGraphicAlpha)
				{
					newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
				}
				vt.color = newColor;
				verts[i] = vt;
			}
		}

		/// <summary>The Unity 5.0/5.1 hook: edits the triangle list in place.</summary>
		public virtual void ModifyVertices(List<UIVertex> verts)
		{
			ApplyShadow(verts, effectColor, 0, verts.Count, effectDistance.x, effectDistance.y);
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
			{
				return;
			}
			var output = new List<UIVertex>();
			vh.GetUIVertexStream(output);
			ModifyVertices(output);
			vh.Clear();
			vh.AddUIVertexTriangleStream(output);
		}
	}

	public class Outline : Shadow
	{
		/// <summary>Four shadows, one toward each diagonal.</summary>
		public override void ModifyVertices(List<UIVertex> verts)
		{
			int start = 0;
			int end = verts.Count;
			ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x, effectDistance.y);

			start = end;
			end = verts.Count;
			ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x, -effectDistance.y);

			start = end;
			end = verts.Count;
			ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x, effectDistance.y);

			start = end;
			end = verts.Count;
			ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x, -effectDistance.y);
		}
	}
}
