// Engine stand-in: Transform and RectTransform (hierarchy and plain position, rotation, scale math).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public partial class Transform : Component, IEnumerable
	{
		internal Transform parentRef;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentRef == null ? localPos : parentRef.TransformPoint(localPos); }
			set { localPos = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentRef == null ? localRot : parentRef.rotation * localRot; }
			set { localRot = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentRef == null ? localScl : Vector3.Scale(parentRef.lossyScale, localScl); } }

		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

		/// <summary>
		/// Scales the point by lossyScale, rotates it, then adds the world position, so a rotated
		/// parent with non-uniform scale adds no skew here, unlike Unity, whose result follows the
		/// full product of the hierarchy's matrices.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var s = lossyScale;
			var v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 TransformVector(Vector3 v) { return rotation * Vector3.Scale(lossyScale, v); }

		/// <summary>
		/// Built from position, rotation and lossyScale, so it carries no skew, unlike Unity's
		/// matrix, which is the product of every parent's matrix and can skew under rotated
		/// non-uniform scale.
		/// </summary>
		public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, lossyScale); } }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo) { position += relativeTo == Space.World ? translation : TransformDirection(translation); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRot = localRot * q; else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(float x, float y, float z, Space relativeTo) { Rotate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 axis, float angle) { localRot = localRot * Quaternion.AngleAxis(angle, axis); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Transform target) { if (target != null) LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public Transform parent { get { return parentRef; } set { SetParent(value, true); } }
		public Transform root { get { var t = this; while (t.parentRef != null) t = t.parentRef; return t; } }
		public int childCount { get { return children.Count; } }
		public int hierarchyCount { get { int n = 1; foreach (var c in children) n += c.hierarchyCount; return n; } }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentRef) return;
			for (var t = p; t != null; t = t.parentRef) if (t == this) return;
			Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
			bool before = gameObjectRef.activeInHierarchy;
			parentRef?.children.Remove(this);
			parentRef = p;
			p?.children.Add(this);
			if (p != null)
			{
				gameObjectRef.sceneName = p.gameObjectRef.sceneName;
				gameObjectRef.isAsset = p.gameObjectRef.isAsset;
			}
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				var ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(ps.x == 0 ? ws.x : ws.x / ps.x, ps.y == 0 ? ws.y : ws.y / ps.y, ps.z == 0 ? ws.z : ws.z / ps.z);
			}
			bool after = gameObjectRef.activeInHierarchy;
			if (before != after) Host.ActiveChanged(gameObjectRef, after);
		}

		public Transform GetChild(int index)
		{
			// A placeholder (unwritten prefab content) has the blank children asked for.
			if (gameObjectRef.IsPlaceholder) while (index >= children.Count && index >= 0) Host.MakeChild(this, "Child" + children.Count);
			return children[index];
		}
		[Obsolete] public int GetChildCount() { return children.Count; }
		public Transform Find(string n) { return Host.FindChild(this, n); }
		[Obsolete] public Transform FindChild(string n) { return Find(n); }
		public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentRef) if (t == p) return true; return false; }
		public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null, true); }

		public int GetSiblingIndex() { return parentRef == null ? Host.RootIndex(this) : parentRef.children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			// A root transform keeps its place in this stub, unlike Unity, where setting the
			// sibling index of a root object reorders it among the scene's root objects.
			if (parentRef == null) return;
			var list = parentRef.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public enum Space { World, Self }

	public sealed partial class RectTransform : Transform
	{
		public enum Edge { Left, Right, Top, Bottom }
		public enum Axis { Horizontal, Vertical }

		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		public Vector2 anchoredPosition
		{
			get { var p = localPosition; return new Vector2(p.x, p.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }

		Vector2 ParentSize()
		{
			var p = parentRef as RectTransform;
			if (p == null) return new Vector2(Screen.width, Screen.height);
			var r = p.rect;
			return new Vector2(r.width, r.height);
		}

		public Rect rect
		{
			get
			{
				var ps = ParentSize();
				var size = new Vector2(sizeDelta.x + (anchorMax.x - anchorMin.x) * ps.x, sizeDelta.y + (anchorMax.y - anchorMin.y) * ps.y);
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set
			{
				var offset = value - (anchoredPosition - Vector2.Scale(sizeDelta, pivot));
				sizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
			}
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set
			{
				var offset = value - (anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot));
				sizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, pivot);
			}
		}

		public void GetWorldCorners(Vector3[] corners)
		{
			var r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
		}
		public void GetLocalCorners(Vector3[] corners)
		{
			var r = rect;
			corners[0] = new Vector3(r.xMin, r.yMin, 0f);
			corners[1] = new Vector3(r.xMin, r.yMax, 0f);
			corners[2] = new Vector3(r.xMax, r.yMax, 0f);
			corners[3] = new Vector3(r.xMax, r.yMin, 0f);
		}
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			var ps = ParentSize();
			var d = sizeDelta;
			if (axis == Axis.Horizontal) d.x = size - (anchorMax.x - anchorMin.x) * ps.x;
			else d.y = size - (anchorMax.y - anchorMin.y) * ps.y;
			sizeDelta = d;
		}
		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			bool horizontal = edge == Edge.Left || edge == Edge.Right;
			bool end = edge == Edge.Right || edge == Edge.Top;
			float a = end ? 1f : 0f;
			var min = anchorMin; var max = anchorMax; var d = sizeDelta; var p = anchoredPosition;
			if (horizontal) { min.x = a; max.x = a; d.x = size; p.x = end ? -inset - size * (1f - pivot.x) : inset + size * pivot.x; }
			else { min.y = a; max.y = a; d.y = size; p.y = end ? -inset - size * (1f - pivot.y) : inset + size * pivot.y; }
			anchorMin = min; anchorMax = max; sizeDelta = d; anchoredPosition = p;
		}
		/// <summary>
		/// Empty in this stub, since rect is worked out again on each read; in Unity this call
		/// recalculates the stored rect data at once.
		/// </summary>
		public void ForceUpdateRectTransforms() { }
	}

}
