// Stand-in for part of the Unity engine: cameras, textures, render textures, materials, renderers, meshes
// and a plain animator. The plain renderer draws no geometry: a camera's Render only clears its target
// texture to the background colour. Texture2D keeps its pixels and encodes them as a real PNG file.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public sealed class Camera : Behaviour
    {
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        // The enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera")); }
        }

        // Orthographic projection: the screen centre is the camera position, orthographicSize is half the
        // view height in world units.
        private float PixelsPerUnit { get { return pixelHeight / (2f * orthographicSize); } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = 1f / PixelsPerUnit;
            Vector3 local = new Vector3((position.x - pixelWidth * 0.5f) * unit, (position.y - pixelHeight * 0.5f) * unit, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x * PixelsPerUnit + pixelWidth * 0.5f, local.y * PixelsPerUnit + pixelHeight * 0.5f, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.rotation * Vector3.forward);
        }

        // The plain renderer: clears the target texture to the background colour, unless the clear flags keep it.
        public void Render()
        {
            if (targetTexture != null && clearFlags != CameraClearFlags.Depth && clearFlags != CameraClearFlags.Nothing)
            {
                Array.Fill(targetTexture.mPixels, backgroundColor);
            }
        }

        // Called by the host each frame: each enabled camera on an active object renders, then gets OnPostRender.
        internal static void RenderAll()
        {
            foreach (Camera camera in FindObjectsOfType<Camera>())
            {
                if (!camera.isActiveAndEnabled) continue;
                camera.Render();
                camera.gameObject.CallMessage("OnPostRender");
            }
        }
    }

    public class Texture : Object
    {
        // Row by row from the bottom left, as Unity stores them.
        internal Color[] mPixels;

        internal Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            mPixels = new Color[width * height];
        }

        public int width { get; private set; }
        public int height { get; private set; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) : base(width, height) { }

        // The contents are dropped: every pixel goes back to clear.
        public void DiscardContents() { Array.Clear(mPixels); }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height) { format = textureFormat; }

        public Color GetPixel(int x, int y) { return mPixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) mPixels[y * width + x] = Store(color);
        }

        // Copies the source rectangle of the active render texture to (destX, destY); nothing to read without one.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            if (from == null) return;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    if (sx >= 0 && sy >= 0 && sx < from.width && sy < from.height) SetPixel(destX + x, destY + y, from.mPixels[sy * from.width + sx]);
                }
            }
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        // 8 bits a channel, as the formats used store them; RGB24 has no alpha, so it reads back as 1.
        private Color Store(Color c)
        {
            return new Color(ToByte(c.r) / 255f, ToByte(c.g) / 255f, ToByte(c.b) / 255f, format == TextureFormat.RGB24 ? 1f : ToByte(c.a) / 255f);
        }

        private static byte ToByte(float value) { return (byte)(Mathf.Clamp01(value) * 255f + 0.5f); }

        // A PNG file of the pixels: 8-bit RGBA, top row first, unfiltered rows compressed with zlib.
        public byte[] EncodeToPNG()
        {
            byte[] raw = new byte[height * (width * 4 + 1)];
            int i = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[i++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color c = mPixels[y * width + x];
                    raw[i++] = ToByte(c.r);
                    raw[i++] = ToByte(c.g);
                    raw[i++] = ToByte(c.b);
                    raw[i++] = ToByte(c.a);
                }
            }
            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 6;
            MemoryStream data = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(data, CompressionLevel.Optimal, true)) zlib.Write(raw);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", data.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Length, type, data, then the CRC-32 of type and data.
        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            BinaryPrimitives.WriteInt32BigEndian(chunk, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < chunk.Length - 4; i++)
            {
                crc ^= chunk[i];
                for (int bit = 0; bit < 8; bit++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(chunk.Length - 4), ~crc);
            png.Write(chunk);
        }
    }

    public sealed class Shader : Object
    {
        private Shader(string name) { this.name = name; }

        public static Shader Find(string name) { return new Shader(name); }
    }

    public class Material : Object
    {
        private Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();

        // Nothing is drawn, so the shader is not kept.
        public Material(Shader shader) { }

        public Material(Material source)
        {
            name = source.name;
            mTextures = new Dictionary<string, Texture>(source.mTextures);
        }

        public Texture GetTexture(string name) { return mTextures.TryGetValue(name, out Texture texture) ? texture : null; }

        public void SetTexture(string name, Texture value) { mTextures[name] = value; }
    }

    public class Renderer : Component
    {
        private Material mMaterial;
        private int mMaterialOwner;

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        // As in Unity, reading material first gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (mMaterial == null || mMaterialOwner != GetInstanceID())
                {
                    mMaterial = mMaterial != null ? new Material(mMaterial) : new Material((Shader)null);
                    mMaterialOwner = GetInstanceID();
                }
                return mMaterial;
            }
            set
            {
                mMaterial = value;
                mMaterialOwner = GetInstanceID();
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        private int mMeshOwner;

        public Mesh sharedMesh { get; set; }

        // As in Unity, reading mesh first gives this filter its own copy of the shared mesh (or a new empty one).
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null || mMeshOwner != GetInstanceID())
                {
                    sharedMesh = sharedMesh != null ? new Mesh { vertices = sharedMesh.vertices, triangles = sharedMesh.triangles } : new Mesh();
                    mMeshOwner = GetInstanceID();
                }
                return sharedMesh;
            }
            set
            {
                sharedMesh = value;
                mMeshOwner = GetInstanceID();
            }
        }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] mVertices = new Vector3[0];
        private int[] mTriangles = new int[0];

        public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = (Vector3[])value.Clone(); } }
        public int[] triangles { get { return (int[])mTriangles.Clone(); } set { mTriangles = (int[])value.Clone(); } }
        public int vertexCount { get { return mVertices.Length; } }

        // Joins the instances' meshes: their vertices one after another, each one's triangles shifted to match.
        // Instances carry no transform here, so useMatrices has nothing to apply.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true, bool hasLightmapData = false)
        {
            List<Vector3> vertices = new List<Vector3>();
            List<int> triangles = new List<int>();
            foreach (CombineInstance instance in combine)
            {
                int offset = vertices.Count;
                triangles.AddRange(instance.mesh.mTriangles.Select(index => index + offset));
                vertices.AddRange(instance.mesh.mVertices);
            }
            mVertices = vertices.ToArray();
            mTriangles = triangles.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
    }

    // Plain: plays no animation.
    public class Animator : Behaviour
    {
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}
