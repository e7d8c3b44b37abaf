// Stands in for Unity's rendering API (part of the UnityEngine stand-in in stubs/; no renderer, no physics
// solver): nothing is drawn. Renderers, materials, meshes, textures, cameras and lights keep the values set
// on them; meshes compute their normals and bounds; cameras project points with a plain perspective (or
// orthographic) projection; GL, RenderSettings and QualitySettings keep their settings and draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine.Rendering {

	public enum BlendMode {
		Zero = 0,
		One = 1,
		DstColor = 2,
		SrcColor = 3,
		OneMinusDstColor = 4,
		SrcAlpha = 5,
		OneMinusSrcColor = 6,
		DstAlpha = 7,
		OneMinusDstAlpha = 8,
		SrcAlphaSaturate = 9,
		OneMinusSrcAlpha = 10
	}

	public enum CompareFunction {
		Disabled = 0,
		Never = 1,
		Less = 2,
		Equal = 3,
		LessEqual = 4,
		Greater = 5,
		NotEqual = 6,
		GreaterEqual = 7,
		Always = 8
	}

	public enum CullMode { Off = 0, Front = 1, Back = 2 }
}

namespace UnityEngine {

	public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Shader : Object {
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		// Every name is found: the same Shader object for the same name.
		public static Shader Find(string name) {
			if (!shaders.TryGetValue(name, out Shader s)) {
				s = new Shader { name = name };
				shaders[name] = s;
			}
			return s;
		}
	}

	public class Material : Object {
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		// The renderer that made this material as its own copy (Renderer.material).
		internal Renderer instanceOf;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) {
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public Shader shader { get; set; }
		// The Geometry queue unless set.
		public int renderQueue { get; set; } = 2000;

		public Color color {
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}
		public Texture mainTexture {
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		// Ints and floats share one store, as in Unity.
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
		public void SetInt(string name, int value) { floats[name] = value; }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetColor(string name, Color value) { colors[name] = value; }
		public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : Color.white; }
		public void SetTexture(string name, Texture value) { textures[name] = value; }
		public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }

		public bool SetPass(int pass) { return true; }
	}

	public class Texture : Object {
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) {
			this.width = width;
			this.height = height;
		}

		// Nothing is rendered, so there is nothing to read back.
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }

		// A valid PNG of the texture's size, every pixel black (8-bit RGB).
		public byte[] EncodeToPNG() {
			int w = Math.Max(width, 1);
			int h = Math.Max(height, 1);
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true)) {
				byte[] row = new byte[1 + w * 3];
				for (int y = 0; y < h; y++) {
					z.Write(row, 0, row.Length);
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			PutInt(header, 0, w);
			PutInt(header, 4, h);
			header[8] = 8;
			header[9] = 2;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data) {
			byte[] len = new byte[4];
			PutInt(len, 0, data.Length);
			s.Write(len, 0, 4);
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) {
				body[i] = (byte)type[i];
			}
			Array.Copy(data, 0, body, 4, data.Length);
			s.Write(body, 0, body.Length);
			byte[] crc = new byte[4];
			PutInt(crc, 0, (int)Crc32(body));
			s.Write(crc, 0, 4);
		}

		static void PutInt(byte[] b, int at, int v) {
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static uint Crc32(byte[] data) {
			uint c = 0xFFFFFFFFu;
			foreach (byte b in data) {
				c ^= b;
				for (int k = 0; k < 8; k++) {
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				}
			}
			return ~c;
		}
	}

	public class RenderTexture : Texture {
		public RenderTexture(int width, int height, int depth) {
			this.width = width;
			this.height = height;
			this.depth = depth;
		}
		public int depth { get; set; }
	}

	public class Mesh : Object {
		Vector3[] _vertices = new Vector3[0];
		Vector3[] _normals = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		int[] _triangles = new int[0];
		// The mesh filter that made this mesh as its own copy, or that it was assigned to through MeshFilter.mesh.
		internal MeshFilter ownedBy;

		public Mesh() { }

		// The arrays are copied in and out, as in Unity.
		public Vector3[] vertices {
			get { return (Vector3[])_vertices.Clone(); }
			set { _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}
		public Vector3[] normals {
			get { return (Vector3[])_normals.Clone(); }
			set { _normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}
		public Vector2[] uv {
			get { return (Vector2[])_uv.Clone(); }
			set { _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}
		// Assigning triangles recalculates the bounds, as in Unity.
		public int[] triangles {
			get { return (int[])_triangles.Clone(); }
			set {
				_triangles = value == null ? new int[0] : (int[])value.Clone();
				RecalculateBounds();
			}
		}
		public Bounds bounds { get; set; }

		// Each vertex gets the sum of the normals of the triangles that use it, each weighted by the
		// triangle's area (the length of the edge cross product), normalized.
		public void RecalculateNormals() {
			var sum = new Vector3[_vertices.Length];
			for (int t = 0; t + 2 < _triangles.Length; t += 3) {
				int a = _triangles[t];
				int b = _triangles[t + 1];
				int c = _triangles[t + 2];
				if (!Valid(a) || !Valid(b) || !Valid(c)) {
					continue;
				}
				Vector3 n = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
				sum[a] += n;
				sum[b] += n;
				sum[c] += n;
			}
			for (int i = 0; i < sum.Length; i++) {
				sum[i] = sum[i].normalized;
			}
			_normals = sum;
		}

		bool Valid(int index) { return index >= 0 && index < _vertices.Length; }

		// The box around the vertices (empty at the origin when there are none).
		public void RecalculateBounds() { bounds = BoundsOf(_vertices); }

		internal static Bounds BoundsOf(IList<Vector3> points) {
			if (points.Count == 0) {
				return new Bounds(Vector3.zero, Vector3.zero);
			}
			Vector3 min = points[0];
			Vector3 max = points[0];
			foreach (Vector3 p in points) {
				min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
				max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}

		internal Mesh Copy() {
			return new Mesh {
				name = name + " Instance",
				_vertices = (Vector3[])_vertices.Clone(),
				_normals = (Vector3[])_normals.Clone(),
				_uv = (Vector2[])_uv.Clone(),
				_triangles = (int[])_triangles.Clone(),
				bounds = bounds
			};
		}
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh { get; set; }

		// The filter's own mesh: the first read copies a shared mesh (or makes an empty one if there is none),
		// as Unity does; a mesh assigned here is the filter's own.
		public Mesh mesh {
			get {
				Mesh m = sharedMesh;
				if (m == null) {
					m = new Mesh();
					m.ownedBy = this;
					sharedMesh = m;
				} else if (m.ownedBy != this) {
					m = m.Copy();
					m.ownedBy = this;
					sharedMesh = m;
				}
				return m;
			}
			set {
				if (value != null) {
					value.ownedBy = this;
				}
				sharedMesh = value;
			}
		}
	}

	// A Component, not a Behaviour, in Unity, with its own enabled flag.
	public class Renderer : Component {
		Material[] _materials = new Material[0];

		public bool enabled { get; set; } = true;
		// No cameras draw: visible while enabled on an active object.
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		public Material sharedMaterial {
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set {
				if (_materials.Length == 0) {
					_materials = new Material[1];
				}
				_materials[0] = value;
			}
		}

		// The renderer's own copy of its first material, made on first use, as in Unity.
		public Material material {
			get {
				if (_materials.Length == 0 || _materials[0] == null) {
					return null;
				}
				return Own(0);
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials {
			get {
				var list = new Material[_materials.Length];
				for (int i = 0; i < list.Length; i++) {
					list[i] = _materials[i] == null ? null : Own(i);
				}
				return list;
			}
			set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		Material Own(int i) {
			Material m = _materials[i];
			if (m.instanceOf != this) {
				m = new Material(m) { name = m.name + " (Instance)" };
				m.instanceOf = this;
				_materials[i] = m;
			}
			return m;
		}

		// The world box around the mesh of this object's MeshFilter, or an empty box at its position.
		public Bounds bounds {
			get {
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh m = filter != null ? filter.sharedMesh : null;
				if (m == null) {
					return new Bounds(transform.position, Vector3.zero);
				}
				Bounds local = m.bounds;
				Vector3 c = local.center;
				Vector3 e = local.size * 0.5f;
				var corners = new List<Vector3>();
				for (int i = 0; i < 8; i++) {
					var corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
					corners.Add(transform.TransformPoint(c + corner));
				}
				return Mesh.BoundsOf(corners);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class TrailRenderer : Renderer {
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
	}

	// The points of the line, in order, are in positions.
	public class LineRenderer : Renderer {
		public readonly List<Vector3> positions = new List<Vector3>();

		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;

		public void SetVertexCount(int count) {
			count = Math.Max(count, 0);
			while (positions.Count > count) {
				positions.RemoveAt(positions.Count - 1);
			}
			while (positions.Count < count) {
				positions.Add(Vector3.zero);
			}
		}
		public void SetPosition(int index, Vector3 position) {
			if (index < 0 || index >= positions.Count) {
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			positions[index] = position;
		}
		public void SetWidth(float start, float end) {
			startWidth = start;
			endWidth = end;
		}
	}

	// A Component in Unity; emits nothing.
	public class ParticleSystem : Component {
		public bool enableEmission { get; set; } = true;
	}

	public class Camera : Behaviour {
		public float fieldOfView { get; set; } = 60f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public int cullingMask { get; set; } = -1;
		// Width over height of the screen.
		public float aspect { get { return Screen.height == 0 ? 1f : Screen.width / (float)Screen.height; } }

		// The enabled cameras on active objects, in creation order.
		public static Camera[] allCameras {
			get { return FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); }
		}
		// The first enabled camera tagged "MainCamera", or null.
		public static Camera main {
			get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
		}

		// x and y from 0 to 1 across the view, z the distance in front of the camera along its forward axis.
		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 d = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfH = HalfHeight(d.z);
			float halfW = halfH * aspect;
			return new Vector3(0.5f + 0.5f * d.x / halfW, 0.5f + 0.5f * d.y / halfH, d.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position) {
			float halfH = HalfHeight(position.z);
			float halfW = halfH * aspect;
			var d = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
			return transform.position + transform.rotation * d;
		}

		// Half the height of the view at distance z.
		float HalfHeight(float z) {
			if (orthographic) {
				return orthographicSize;
			}
			return (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0) * z;
		}
	}

	public class Light : Behaviour {
		public LightShadows shadows { get; set; }
	}

	public class LensFlare : Behaviour {
		public float brightness { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
	}

	// Immediate-mode drawing: nothing is drawn.
	public static class GL {
		public const int QUADS = 7;

		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex3(float x, float y, float z) { }
	}

	public static class RenderSettings {
		public static bool fog { get; set; }
	}

	public static class QualitySettings {
		static int level;

		public static int masterTextureLimit { get; set; }
		public static int vSyncCount { get; set; } = 1;

		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
	}
}
