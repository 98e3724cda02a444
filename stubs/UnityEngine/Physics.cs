// Stand-in for UnityEngine's physics queries: rays tested against the world bounds of enabled BoxColliders.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	public abstract class Collider : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			float d;
			if (!bounds.IntersectRay(ray, out d) || d > distance)
				return false;
			hitInfo.collider = this;
			hitInfo.distance = d;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public Vector3 extents
		{
			get { return size * 0.5f; }
			set { size = value * 2f; }
		}

		// The box's eight corners in world space, enclosed.
		public override Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = center + Vector3.Scale(extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
					b.Encapsulate(transform.TransformPoint(corner));
				}
				return b;
			}
		}
	}

	// Moved by its velocity each frame (Engine.Frame's physics step).
	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	public static class Physics
	{
		internal const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, float distance)
		{
			RaycastHit hitInfo;
			return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers);
		}

		// The nearest hit among enabled colliders of active objects on the mask's layers.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
					continue;
				foreach (Component c in go.components)
				{
					Collider col = c as Collider;
					RaycastHit hit;
					if (col == null || !col.enabled || col.destroyed || !col.Raycast(ray, out hit, distance))
						continue;
					if (!found || hit.distance < hitInfo.distance)
						hitInfo = hit;
					found = true;
				}
			}
			return found;
		}
	}

	public struct LayerMask
	{
		static List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		public int value;

		public static implicit operator int(LayerMask mask)
		{
			return mask.value;
		}

		public static implicit operator LayerMask(int intVal)
		{
			return new LayerMask { value = intVal };
		}

		// The project's layer names are its settings, not in the repo: each new name asked for takes the next free user layer.
		public static int NameToLayer(string layerName)
		{
			int i = names.IndexOf(layerName);
			if (i >= 0)
				return i;
			if (names.Count >= 32)
				return -1;
			names.Add(layerName);
			return names.Count - 1;
		}
	}
}
