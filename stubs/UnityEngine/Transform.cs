// Stand-in for the Unity engine (not the engine): Transform, with parents and children, and local and
// world position and scale through the parents. Rotation is kept but does not turn positions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform> ();

		public Vector3 localPosition { get; set; }

		public Vector3 localScale { get; set; } = Vector3.one;

		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent (value); }
		}

		public void SetParent (Transform value, bool worldPositionStays = true)
		{
			if (value == parentTransform) return;
			Vector3 worldPosition = position, worldScale = lossyScale;
			bool was = gameObject.activeInHierarchy;
			parentTransform?.children.Remove (this);
			parentTransform = value;
			value?.children.Add (this);
			// Unlike Unity, localRotation is left as it is, so the world rotation is not kept.
			if (worldPositionStays)
			{
				position = worldPosition;
				Vector3 scale = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3 (Divide (worldScale.x, scale.x, localScale.x), Divide (worldScale.y, scale.y, localScale.y), Divide (worldScale.z, scale.z, localScale.z));
			}
			if (was != gameObject.activeInHierarchy) Engine.Activation (gameObject, !was);
		}

		static float Divide (float a, float b, float otherwise) { return b == 0f ? otherwise : a / b; }

		public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale (parentTransform.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint (localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint (value); }
		}

		/// <summary>
		/// Unlike Unity's TransformPoint, the rotation does not turn the point here: it is only
		/// scaled and offset.
		/// </summary>
		public Vector3 TransformPoint (Vector3 point) { return position + Vector3.Scale (lossyScale, point); }

		public Vector3 InverseTransformPoint (Vector3 point)
		{
			Vector3 s = lossyScale, d = point - position;
			return new Vector3 (Divide (d.x, s.x, 0f), Divide (d.y, s.y, 0f), Divide (d.z, s.z, 0f));
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public void Rotate (float x, float y, float z) { localRotation = localRotation * Quaternion.Euler (x, y, z); }

		public int childCount { get { return children.Count; } }

		public Transform GetChild (int index) { return children[index]; }

		public Transform Find (string name)
		{
			Transform t = this;
			foreach (string part in name.Split ('/'))
			{
				t = t.children.Find (c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Transform FindChild (string name) { return Find (name); }

		public IEnumerator GetEnumerator () { return children.ToArray ().GetEnumerator (); }
	}
}
