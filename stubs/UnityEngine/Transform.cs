// Stand-in for the engine's Transform (UnityEngine): a parent and children, local position,
// rotation (kept as Euler angles, so a value set reads back as set) and scale, and the world
// values derived from them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 localEuler;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		/// <summary>
		/// Setting parent goes through SetParent, so it differs from Unity in the same way.
		/// </summary>
		public Transform parent { get { return parentTransform; } set { SetParent(value); } }

		/// <summary>
		/// Keeps the local position, rotation and scale as they are, so the world pose moves with
		/// the new parent; Unity's SetParent(parent) keeps the world pose and rewrites the local
		/// values instead.
		/// </summary>
		public void SetParent(Transform p)
		{
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null) p.children.Add(this);
		}

		public Vector3 localEulerAngles
		{
			get { return localEuler; }
			set { localEuler = new Vector3(Mathf.Repeat360(value.x), Mathf.Repeat360(value.y), Mathf.Repeat360(value.z)); }
		}

		public Quaternion localRotation
		{
			get { return Quaternion.Euler(localEuler); }
			set { localEuler = value.eulerAngles; }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return parentTransform == null ? localEuler : rotation.eulerAngles; }
			set { if (parentTransform == null) localEulerAngles = value; else rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentTransform == null ? inParent : parentTransform.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 world)
		{
			Vector3 inParent = parentTransform == null ? world : parentTransform.InverseTransformPoint(world);
			Vector3 p = Quaternion.Inverse(localRotation) * (inParent - localPosition);
			return new Vector3(Divide(p.x, localScale.x), Divide(p.y, localScale.y), Divide(p.z, localScale.z));
		}

		static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

		/// <summary>Finds a descendant by a path of child names such as "a/b/c"; null if none.</summary>
		public Transform FindChild(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/')) {
				t = t.children.Find(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.parentTransform)
				if (t == p) return true;
			return false;
		}

		public void Rotate(float x, float y, float z)
		{
			localRotation = localRotation * Quaternion.Euler(x, y, z);
		}

		public void Translate(Vector3 translation)
		{
			position = position + rotation * translation;
		}
	}
}
