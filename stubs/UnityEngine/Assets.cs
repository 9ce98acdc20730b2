// Stand-in for UnityEngine (assets and plain components): textures, materials, sprites, audio clips, text assets,
// cameras, renderers, colliders; they hold their state, nothing is drawn or played.
using System;
using System.Text;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_width = 8, m_height = 8;
		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { Resize(width, height); }
		internal Texture2D() { }
		public bool Resize(int w, int h) { m_width = w; m_height = h; pixels = null; return true; }
		Color[] Px() { if (pixels == null) pixels = new Color[Math.Max(0, m_width * m_height)]; return pixels; }
		public Color GetPixel(int x, int y)
		{
			if (m_width <= 0 || m_height <= 0) return Color.clear;
			return Px()[Mathf.Clamp(y, 0, m_height - 1) * m_width + Mathf.Clamp(x, 0, m_width - 1)];
		}
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_width && y < m_height) Px()[y * m_width + x] = c; }
		public Color[] GetPixels(int x, int y, int w, int h)
		{
			Color[] res = new Color[w * h];
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) res[j * w + i] = GetPixel(x + i, y + j);
			return res;
		}
		public void Apply() { }
		// the size is read from the PNG or JPEG header; pixels are not decoded. Unreadable data gives Unity's 8x8 stand-in.
		public bool LoadImage(byte[] d)
		{
			int w = 0, h = 0;
			if (d != null && d.Length > 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
			}
			else if (d != null && d.Length > 24 && d[0] == 0xFF && d[1] == 0xD8)
			{
				for (int i = 2; i + 9 < d.Length && d[i] == 0xFF; i += 2 + ((d[i + 2] << 8) | d[i + 3]))
					if (d[i + 1] >= 0xC0 && d[i + 1] <= 0xC3) { h = (d[i + 5] << 8) | d[i + 6]; w = (d[i + 7] << 8) | d[i + 8]; break; }
			}
			if (w <= 0 || h <= 0) { Resize(8, 8); return false; }
			Resize(w, h);
			return true;
		}
	}

	public class Shader : Object { }

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
	}

	public class Sprite : Object
	{
		public Texture2D texture;
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class TextAsset : Object
	{
		byte[] data;
		public TextAsset() { data = new byte[0]; }
		internal TextAsset(byte[] data) { this.data = data; }
		public string text { get { return Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return data; } }
		public override string ToString() { return text; }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 1f;
		public bool orthographic = true;
		/// <summary>The enabled camera tagged "MainCamera" (scene builders tag it).</summary>
		public static Camera main
		{
			get
			{
				foreach (Object o in EngineHost.FindAll(typeof(Camera), false))
					if (((Camera)o).m_go.tag == "MainCamera" && ((Camera)o).m_enabled) return (Camera)o;
				return null;
			}
		}
		// no projection: world coordinates are taken as screen coordinates
		public Vector3 WorldToScreenPoint(Vector3 p) { return p; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		public int sortingOrder;
		public string sortingLayerName = "Default";
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
	}
}
