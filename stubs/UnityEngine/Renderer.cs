// Stand-in for UnityEngine's renderers and assets: Renderer, MeshRenderer, Material, Texture, Texture2D, AudioClip, GUIText. Nothing is drawn or played.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		bool isEnabled = true;
		Material[] rendererMaterials = { new Material() };
		[System.NonSerialized]
		internal bool visible;

		public bool enabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}

		// A unit quad around the object, scaled as it is.
		public Bounds bounds
		{
			// Rotation is ignored, so a turned object keeps an axis-aligned box of its unturned
			// size, where Unity's bounds enclose the rotated mesh in world space.
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)));
			}
		}

		/// <summary>
		/// Gives the same object as sharedMaterial, unlike Unity, where reading material first
		/// gives the renderer its own copy; so a change here reaches whatever else holds this
		/// material.
		/// </summary>
		public Material material
		{
			get { return rendererMaterials[0]; }
			set { rendererMaterials = new Material[] { value }; }
		}

		public Material sharedMaterial
		{
			get { return rendererMaterials[0]; }
			set { rendererMaterials = new Material[] { value }; }
		}

		public Material[] materials
		{
			get { return rendererMaterials; }
			set { rendererMaterials = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		public Color color = Color.white;

		internal Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}

		// The properties a material holds here: its colour, its main texture and the textures set on it.
		public bool HasProperty(string propertyName)
		{
			return propertyName == "_Color" || propertyName == "_MainTex" || textures.ContainsKey(propertyName);
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			textures[propertyName] = texture;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			offsets[propertyName] = offset;
		}

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureScale(string propertyName, Vector2 scale)
		{
			scales[propertyName] = scale;
		}

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}
	}

	public class Texture : Object
	{
		internal int w;
		internal int h;

		public int width
		{
			get { return w; }
		}

		public int height
		{
			get { return h; }
		}
	}

	public class Texture2D : Texture
	{
		internal byte[] data;

		internal Texture2D()
		{
		}

		internal Texture2D(int width, int height)
		{
			w = width;
			h = height;
		}

		// Reads the size from a PNG or JPEG header; the pixels are kept as they came.
		public bool LoadImage(byte[] bytes)
		{
			data = bytes;
			if (bytes == null || bytes.Length < 24)
				return false;
			if (bytes[0] == 0x89 && bytes[1] == (byte)'P')
			{
				w = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
				h = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
				return true;
			}
			for (int i = 2; i + 9 < bytes.Length; i++)
			{
				if (bytes[i] == 0xFF && (bytes[i + 1] == 0xC0 || bytes[i + 1] == 0xC2))
				{
					h = (bytes[i + 5] << 8) | bytes[i + 6];
					w = (bytes[i + 7] << 8) | bytes[i + 8];
					return true;
				}
			}
			return false;
		}
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class GUIText : Behaviour
	{
		public string text = "";
	}
}
