// Stands in for Unity's rendering holders: textures, materials, renderers, cameras, colliders, particle systems.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32 = 5, RGBA32 = 4 }

	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		internal Color[] m_pixels;
		public int width { get; protected set; }
		public int height { get; protected set; }
		public TextureWrapMode wrapMode { get; set; }

		protected void Resize(int w, int h)
		{
			width = w;
			height = h;
			m_pixels = new Color[w * h];
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) { Resize(width, height); }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { Resize(width, height); }
		/// <summary>
		/// Format and mipmap are ignored in this stub; Unity honours both.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		/// <summary>
		/// Coordinates are always clamped in this stub, unlike Unity, where a texture whose wrap
		/// mode is Repeat wraps them.
		/// </summary>
		public Color GetPixel(int x, int y) => m_pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];

		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
					if (sx < RenderTexture.active.width && sy < RenderTexture.active.height && dx < width && dy < height)
					{
						m_pixels[dy * width + dx] = RenderTexture.active.m_pixels[sy * RenderTexture.active.width + sx];
					}
				}
			}
		}

		// Uploading to a GPU and compressing have nothing to do in the stand-in.
		public void Apply() { }
		public void Compress(bool highQuality) { }

		// Takes the image's size from its PNG header; the pixels stay blank.
		public bool LoadImage(byte[] data)
		{
			// Only PNG data passes this check in this stub; Unity's LoadImage also decodes JPG.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
			{
				return false;
			}
			Resize(BigEndian(data, 16), BigEndian(data, 20));
			return true;
		}

		private static int BigEndian(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];

		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color32 c = m_pixels[y * width + x];
					raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
			{
				raw.WriteTo(zs);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, width);
			WriteBigEndian(header, 4, height);
			header[8] = 8;
			header[9] = 6;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void WriteBigEndian(byte[] d, int i, int v)
		{
			d[i] = (byte)(v >> 24);
			d[i + 1] = (byte)(v >> 16);
			d[i + 2] = (byte)(v >> 8);
			d[i + 3] = (byte)v;
		}

		private static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] b = new byte[data.Length + 12];
			WriteBigEndian(b, 0, data.Length);
			for (int i = 0; i < 4; i++)
			{
				b[4 + i] = (byte)type[i];
			}
			data.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < data.Length + 8; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			WriteBigEndian(b, data.Length + 8, (int)~crc);
			s.Write(b, 0, b.Length);
		}
	}

	public class Material : Object
	{
		private Dictionary<string, object> m_properties = new Dictionary<string, object>();

		public Material() { }
		public Material(Material source) { m_properties = new Dictionary<string, object>(source.m_properties); name = source.name; }

		internal override Object CloneAsset() => new Material(this);

		private T Get<T>(string property) => m_properties.TryGetValue(property, out object v) ? (T)v : default;

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => Get<Texture>("_MainTex"); set => m_properties["_MainTex"] = value; }
		public Color GetColor(string property) => Get<Color>(property);
		public void SetColor(string property, Color value) => m_properties[property] = value;
		public Vector4 GetVector(string property) => Get<Vector4>(property);
		public void SetVector(string property, Vector4 value) => m_properties[property] = value;
		public float GetFloat(string property) => Get<float>(property);
		public void SetFloat(string property, float value) => m_properties[property] = value;
	}

	// bounds is localBounds (what the mesh covers, set by the host) placed by the transform.
	public class Renderer : Component
	{
		private Material m_instance;

		[field: SerializeField] public bool enabled { get; set; } = true;
		[field: SerializeField] public int sortingOrder { get; set; }
		[field: SerializeField] public Material sharedMaterial { get; set; }
		[field: SerializeField] public Bounds localBounds { get; set; }

		public Material material
		{
			get
			{
				if (sharedMaterial != null && !ReferenceEquals(sharedMaterial, m_instance))
				{
					m_instance = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
					sharedMaterial = m_instance;
				}
				return sharedMaterial;
			}
			set => sharedMaterial = value;
		}

		/// <summary>
		/// Rotation is ignored here, so the box keeps its local axes and scaled size; Unity's
		/// bounds is the world axis-aligned box around the rotated renderer.
		/// </summary>
		public Bounds bounds => new Bounds(transform.TransformPoint(localBounds.center), Vector3.Scale(localBounds.size, transform.lossyScale));
	}

	public class MeshRenderer : Renderer { }

	// A camera that has a targetTexture fills it with its backgroundColor each frame (the stand-in's rendering).
	public class Camera : Behaviour
	{
		[field: SerializeField] public float orthographicSize { get; set; } = 5f;
		[field: SerializeField] public int cullingMask { get; set; } = -1;
		[field: SerializeField] public Color backgroundColor { get; set; }
		[field: SerializeField] public RenderTexture targetTexture { get; set; }

		/// <summary>
		/// Picks the first enabled camera in this stub, unlike Unity, which returns the first
		/// enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main => Array.Find(FindObjectsOfType<Camera>(), c => c.enabled);

		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			// Assumes an orthographic camera that is not rotated; Unity maps the point through the
			// camera's real projection and rotation.
			float aspect = (float)Screen.width / Screen.height;
			Vector3 pos = transform.position;
			return new Vector3(pos.x + (p.x - 0.5f) * 2f * orthographicSize * aspect, pos.y + (p.y - 0.5f) * 2f * orthographicSize, pos.z + p.z);
		}

		internal void Render()
		{
			if (targetTexture != null && isActiveAndEnabled)
			{
				Array.Fill(targetTexture.m_pixels, backgroundColor);
			}
		}
	}

	public class Collider : Component
	{
		[field: SerializeField] public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		[field: SerializeField] public Vector3 center { get; set; }
		[field: SerializeField] public Vector3 size { get; set; } = Vector3.one;
	}

	public struct Particle { }

	// Counts what it is asked to emit; there is nothing to draw.
	public class ParticleSystem : Component
	{
		[field: SerializeField] public bool enableEmission { get; set; } = true;
		[field: SerializeField] public float emissionRate { get; set; }
		[field: SerializeField] public Color startColor { get; set; } = Color.white;
		[field: SerializeField] public float startLifetime { get; set; } = 5f;
		public int particleCount { get; private set; }
		public bool isPlaying { get; private set; }

		/// <summary>
		/// The count only grows here; in Unity, particles die when their lifetime runs out.
		/// </summary>
		public void Emit(int count) => particleCount += count;
		public void Play(bool withChildren = true) => isPlaying = true;
		public void Clear() => particleCount = 0;
	}
}
