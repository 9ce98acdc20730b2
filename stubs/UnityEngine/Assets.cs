// Stand-in for UnityEngine (assets and plain components): textures, materials, sprites, audio clips, text assets,
// cameras, renderers, colliders; they hold their state, nothing is drawn or played.
using System;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		internal int m_width = 8, m_height = 8;
		public virtual int width { get { return m_width; } set { m_width = value; } }
		public virtual int height { get { return m_height; } set { m_height = value; } }
		public FilterMode filterMode;
		public TextureWrapMode wrapMode;
		public int anisoLevel;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format = TextureFormat.RGBA32;
		public Texture2D(int width, int height) { Resize(width, height); }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Resize(width, height); this.format = format; }
		internal Texture2D() { }
		public bool Resize(int w, int h) { m_width = w; m_height = h; pixels = null; return true; }
		Color[] Px() { if (pixels == null) pixels = new Color[Math.Max(0, m_width * m_height)]; return pixels; }
		public Color GetPixel(int x, int y)
		{
			if (m_width == 0 || m_height == 0) return Color.clear;
			x = Mathf.Clamp(x, 0, m_width - 1); y = Mathf.Clamp(y, 0, m_height - 1);
			return Px()[y * m_width + x];
		}
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_width && y < m_height) Px()[y * m_width + x] = c; }
		public Color[] GetPixels() { return GetPixels(0, 0, m_width, m_height); }
		public Color[] GetPixels(int x, int y, int w, int h)
		{
			Color[] res = new Color[w * h];
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) res[j * w + i] = GetPixel(x + i, y + j);
			return res;
		}
		public void SetPixels(Color[] colors) { for (int i = 0; i < colors.Length && i < Px().Length; i++) pixels[i] = colors[i]; }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageSize(data, out w, out h)) { Resize(8, 8); return false; }
			Resize(w, h);
			return true;
		}
		public byte[] EncodeToPNG() { return new byte[0]; }

		// reads the size from a PNG or JPEG header; the pixels are not decoded
		internal static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24) return false;
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return true;
			}
			if (d[0] == 0xFF && d[1] == 0xD8)
			{
				for (int i = 2; i + 9 < d.Length; )
				{
					if (d[i] != 0xFF) return false;
					int m = d[i + 1], len = (d[i + 2] << 8) | d[i + 3];
					if (m >= 0xC0 && m <= 0xC3) { h = (d[i + 5] << 8) | d[i + 6]; w = (d[i + 7] << 8) | d[i + 8]; return true; }
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public class RenderTexture : Texture { public RenderTexture(int width, int height, int depth) { m_width = width; m_height = height; } }

	public class Shader : Object
	{
		public static Shader Find(string name) { Shader s = new Shader(); s.m_name = name; return s; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public int renderQueue = -1;
		public Material(Shader shader) { this.shader = shader; m_name = shader == null ? "" : shader.name; }
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; m_name = source.m_name; }
		internal Material() { }
		public void SetColor(string name, Color c) { if (name == "_Color") color = c; }
		public Color GetColor(string name) { return color; }
		public void SetTexture(string name, Texture t) { if (name == "_MainTex") mainTexture = t; }
		public void SetFloat(string name, float v) { }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite s = new Sprite(); s.texture = texture; s.rect = rect; return s;
		}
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

	public class Font : Object { }

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float orthographicSize = 1f, fieldOfView = 60f, depth, nearClipPlane = 0.3f, farClipPlane = 1000f, aspect = 16f / 9f;
		public bool orthographic;
		public int cullingMask = -1;
		public Color backgroundColor = Color.black;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Rect rect = new Rect(0, 0, 1, 1);
		public static Camera main
		{
			get
			{
				foreach (Object o in EngineHost.FindAll(typeof(Camera), false))
					if (((Camera)o).m_go.tag == "MainCamera" && ((Camera)o).m_enabled) return (Camera)o;
				return null;
			}
		}
		public static Camera current { get { return main; } }
		public static Camera[] allCameras { get { return EngineHost.FindAll(typeof(Camera), false).ConvertAll(o => (Camera)o).ToArray(); } }
		public Vector3 WorldToScreenPoint(Vector3 p) { return p; }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
		public Vector3 WorldToViewportPoint(Vector3 p) { return p; }
		public Vector3 ViewportToWorldPoint(Vector3 p) { return p; }
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return new Material[] { material }; } set { if (value != null && value.Length > 0) material = value[0]; } }
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
		public int sortingOrder, sortingLayerID;
		public string sortingLayerName = "Default";
		public bool isVisible { get { return enabled && m_go.activeInHierarchy; } }
		public Bounds bounds;
	}

	public class MeshRenderer : Renderer { }

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Bounds bounds;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
	}
}
