// Stand-in for UnityEngine.Camera, GeometryUtility and Gizmos: orthographic point conversions; nothing is drawn.
using System;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Depth = 3
	}

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		// The first enabled camera of the active objects.
		public static Camera main
		{
			// Tags are not checked: the first enabled camera found is returned, where Unity looks
			// for an enabled camera tagged MainCamera.
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
					if (((Camera)o).enabled)
						return (Camera)o;
				return null;
			}
		}

		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
		}

		public float aspect
		{
			get { return pixelRect.width / pixelRect.height; }
		}

		float HalfWidth
		{
			get { return orthographicSize * aspect; }
		}

		/// <summary>
		/// The math is orthographic whatever the orthographic field says, here and in
		/// ScreenToWorldPoint and ScreenPointToRay, while Unity projects with perspective when it
		/// is false.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(r.x + (v.x / HalfWidth + 1f) * r.width * 0.5f, r.y + (v.y / orthographicSize + 1f) * r.height * 0.5f, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect r = pixelRect;
			Vector3 v = new Vector3(((position.x - r.x) / (r.width * 0.5f) - 1f) * HalfWidth, ((position.y - r.y) / (r.height * 0.5f) - 1f) * orthographicSize, position.z);
			return transform.position + transform.rotation * v;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.rotation * Vector3.forward);
		}
	}

	public static class GeometryUtility
	{
		// The six planes of an orthographic camera's box, normals inward: left, right, bottom, top, near, far.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Transform t = camera.transform;
			Vector3 p = t.position, right = t.right, up = t.up, forward = t.forward;
			float w = camera.orthographicSize * camera.pixelRect.width / camera.pixelRect.height, h = camera.orthographicSize;
			return new Plane[]
			{
				new Plane(right, p - right * w),
				new Plane(-right, p + right * w),
				new Plane(up, p - up * h),
				new Plane(-up, p + up * h),
				new Plane(forward, p + forward * camera.nearClipPlane),
				new Plane(-forward, p + forward * camera.farClipPlane)
			};
		}

		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane plane in planes)
			{
				Vector3 n = plane.normal, e = bounds.extents;
				float r = e.x * Math.Abs(n.x) + e.y * Math.Abs(n.y) + e.z * Math.Abs(n.z);
				if (plane.GetDistanceToPoint(bounds.center) < -r)
					return false;
			}
			return true;
		}
	}

	public static class Gizmos
	{
		public static Color color;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}
	}
}
