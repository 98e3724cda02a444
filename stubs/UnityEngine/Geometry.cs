// Stand-in for UnityEngine's geometry structs: Rect, Ray, Plane, Bounds.
using System;

namespace UnityEngine
{
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// These edges are read-only in this stub, unlike Unity's Rect, where setting one edge
		/// moves it while the opposite edge stays put.
		/// </summary>
		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }

		public override string ToString()
		{
			return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
		}
	}

	public struct Ray
	{
		Vector3 rayOrigin;
		Vector3 rayDirection;

		public Ray(Vector3 origin, Vector3 direction)
		{
			rayOrigin = origin;
			rayDirection = direction.normalized;
		}

		public Vector3 origin
		{
			get { return rayOrigin; }
			set { rayOrigin = value; }
		}

		public Vector3 direction
		{
			get { return rayDirection; }
			set { rayDirection = value.normalized; }
		}
	}

	public struct Plane
	{
		public Vector3 normal;
		public float distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			normal = inNormal.normalized;
			distance = -Vector3.Dot(normal, inPoint);
		}

		public Plane(Vector3 inNormal, float d)
		{
			normal = inNormal.normalized;
			distance = d;
		}

		public float GetDistanceToPoint(Vector3 point)
		{
			return Vector3.Dot(normal, point) + distance;
		}
	}

	public struct Bounds
	{
		Vector3 boundsCenter;
		Vector3 boundsExtents;

		public Bounds(Vector3 center, Vector3 size)
		{
			boundsCenter = center;
			boundsExtents = size * 0.5f;
		}

		public Vector3 center
		{
			get { return boundsCenter; }
			set { boundsCenter = value; }
		}

		public Vector3 size
		{
			get { return boundsExtents * 2f; }
			set { boundsExtents = value * 0.5f; }
		}

		public Vector3 extents
		{
			get { return boundsExtents; }
			set { boundsExtents = value; }
		}

		public Vector3 min
		{
			get { return boundsCenter - boundsExtents; }
		}

		public Vector3 max
		{
			get { return boundsCenter + boundsExtents; }
		}

		public void Encapsulate(Vector3 point)
		{
			Vector3 a = Vector3.Min(min, point), b = Vector3.Max(max, point);
			boundsCenter = (a + b) * 0.5f;
			boundsExtents = (b - a) * 0.5f;
		}

		public void Encapsulate(Bounds bounds)
		{
			Encapsulate(bounds.min);
			Encapsulate(bounds.max);
		}

		// Slab test; distance along the ray to the first face hit.
		public bool IntersectRay(Ray ray, out float distance)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			Vector3 a = min, b = max;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i];
				if (Math.Abs(d) < 1e-8f)
				{
					if (o < a[i] || o > b[i])
					{
						distance = 0f;
						return false;
					}
					continue;
				}
				float t1 = (a[i] - o) / d, t2 = (b[i] - o) / d;
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			distance = Math.Max(tmin, 0f);
			return tmax >= tmin && tmax >= 0f;
		}

		public override string ToString()
		{
			return string.Format("Center: {0}, Extents: {1}", boundsCenter, boundsExtents);
		}
	}
}
