// Engine stand-in: UnityEngine.UI.VertexHelper, a list of UI vertices and triangle indices.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class VertexHelper : IDisposable
	{
		private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
		private readonly List<int> m_Indices = new List<int>();

		public VertexHelper()
		{
		}

		public void Clear()
		{
			m_Vertices.Clear();
			m_Indices.Clear();
		}

		public int currentVertCount
		{
			get { return m_Vertices.Count; }
		}

		public int currentIndexCount
		{
			get { return m_Indices.Count; }
		}

		public void PopulateUIVertex(ref UIVertex vertex, int i)
		{
			vertex = m_Vertices[i];
		}

		public void SetUIVertex(UIVertex vertex, int i)
		{
			m_Vertices[i] = vertex;
		}

		public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
		{
			UIVertex v = UIVertex.simpleVert;
			v.position = position;
			v.color = color;
			v.uv0 = uv0;
			m_Vertices.Add(v);
		}

		public void AddVert(UIVertex v)
		{
			m_Vertices.Add(v);
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			m_Indices.Add(idx0);
			m_Indices.Add(idx1);
			m_Indices.Add(idx2);
		}

		/// <summary>Adds four vertices and the two triangles of the quad.</summary>
		public void AddUIVertexQuad(UIVertex[] verts)
		{
			int startIndex = currentVertCount;
			for (int i = 0; i < 4; i++)
			{
				AddVert(verts[i]);
			}
			AddTriangle(startIndex, startIndex + 1, startIndex + 2);
			AddTriangle(startIndex + 2, startIndex + 3, startIndex);
		}

		/// <summary>Adds the vertices, and the indices offset past the vertices already held.</summary>
		public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
		{
			int offset = currentVertCount;
			if (verts != null)
			{
				m_Vertices.AddRange(verts);
			}
			if (indices != null)
			{
				foreach (int index in indices)
				{
					m_Indices.Add(index + offset);
				}
			}
		}

		/// <summary>Adds a triangle list: every three vertices make one triangle.</summary>
		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			if (verts == null)
			{
				return;
			}
			int offset = currentVertCount;
			m_Vertices.AddRange(verts);
			for (int i = 0; i + 2 < verts.Count; i += 3)
			{
				AddTriangle(offset + i, offset + i + 1, offset + i + 2);
			}
		}

		/// <summary>Replaces stream's contents with one vertex per index (a triangle list).</summary>
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			if (stream == null)
			{
				return;
			}
			stream.Clear();
			foreach (int index in m_Indices)
			{
				stream.Add(m_Vertices[index]);
			}
		}

		public void Dispose()
		{
			Clear();
		}
	}
}
