// Stand-in for the Unity engine's Transform and RectTransform: a hierarchy with TRS math.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentT;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public Transform root { get { return parentT == null ? this : parentT.root; } }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays) {
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (parentT != null) { parentT.children.Remove(this); }
			parentT = p;
			if (p != null) { p.children.Add(this); }
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(div(scale.x, ps.x), div(scale.y, ps.y), div(scale.z, ps.z));
			}
			if (gameObject != null && !gameObject.destroyed) { Engine.RefreshActive(gameObject); }
		}
		static float div(float a, float b) { return b == 0 ? a : a / b; }

		public Transform Find(string path) {
			Transform t = this;
			foreach (var part in path.Split('/')) {
				Transform found = null;
				foreach (var c in t.children) { if (c.name == part && !c.destroyed) { found = c; break; } }
				if ((t = found) == null) { return null; }
			}
			return t;
		}

		public Matrix4x4 localToWorldMatrix {
			get {
				var local = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return parentT == null ? local : parentT.localToWorldMatrix * local;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 position {
			get { return parentT == null ? localPosition : parentT.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
			set { localPosition = parentT == null ? value : parentT.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}
		public Quaternion rotation {
			get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 lossyScale { get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }
	}

	public sealed class RectTransform : Transform
	{
		/// <summary>
		/// Unity measures anchoredPosition from the anchor reference point inside the parent
		/// rectangle, but this stub makes it the x and y of localPosition, so anchors and pivots
		/// have no effect.
		/// </summary>
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
	}
}
