// Stand-in for UnityEngine.Transform: position, rotation and scale in a parent/child tree.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentRef;
		internal List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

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

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			// Multiplies scales axis by axis and ignores rotation, where Unity's lossyScale also
			// takes in the skew that a rotated child under a non-uniform parent gets.
			get { return parentRef == null ? localScl : Vector3.Scale(parentRef.lossyScale, localScl); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		internal Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		internal Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Transform parent
		{
			get { return parentRef; }
			set { SetParent(value, true); }
		}

		internal void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			List<GameObject> tree = Tree();
			List<bool> before = tree.ConvertAll(g => g.activeInHierarchy);
			if (parentRef != null)
				parentRef.children.Remove(this);
			parentRef = newParent;
			if (newParent != null)
				newParent.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
				localScl = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
			}
			for (int i = 0; i < tree.Count; i++)
				if (before[i] != tree[i].activeInHierarchy)
					Engine.ActiveChanged(tree[i], !before[i]);
		}

		internal Transform root
		{
			get { return parentRef == null ? this : parentRef.root; }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		/// <summary>
		/// Walks a copy of the child list taken at this call, so a child moved during the loop is
		/// still visited, unlike Unity, whose enumerator reads the live children by index.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localPos + localRot * Vector3.Scale(localScl, point);
			return parentRef == null ? p : parentRef.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = (parentRef == null ? point : parentRef.InverseTransformPoint(point)) - localPos;
			p = Quaternion.Inverse(localRot) * p;
			return new Vector3(localScl.x == 0 ? 0 : p.x / localScl.x, localScl.y == 0 ? 0 : p.y / localScl.y, localScl.z == 0 ? 0 : p.z / localScl.z);
		}

		public void Rotate(Vector3 eulerAngles)
		{
			localRot = localRot * Quaternion.Euler(eulerAngles);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle));
		}

		// This object and every object under it, parents first.
		internal List<GameObject> Tree()
		{
			List<GameObject> list = new List<GameObject>();
			Collect(list);
			return list;
		}

		void Collect(List<GameObject> list)
		{
			list.Add(gameObjectRef);
			foreach (Transform child in children.ToArray())
				child.Collect(list);
		}
	}
}
