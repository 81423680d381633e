// Stand-in for UnityEngine's rendering types (Camera, Renderer, Material, Sprite, textures, particles,
// assets): not Unity, and no renderer. Values are kept; textures hold real pixels and PNG files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// The first active camera tagged MainCamera.
        /// </summary>
        public static Camera main => EngineLoop.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public float orthographicSize;

        /// <summary>
        /// Maps screen (x, y) onto the board plane (x, 0, y).
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Ignores the camera's position, rotation and size, unlike Unity's projection: screen
            // (3, 5, z) becomes world (3, 0, 5).
            return new Vector3(position.x, 0, position.y);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        private Material[] materials = new Material[1];

        /// <summary>
        /// Getting gives a copy of the array; the change shows once it is assigned back.
        /// </summary>
        public Material[] sharedMaterials
        {
            get => (Material[])materials.Clone();
            set => materials = (Material[])value.Clone();
        }
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
    }

    public class Material : Object
    {
        public Material(string name)
        {
            this.name = name;
        }
    }

    public enum SpriteMeshType
    {
        FullRect,
        Tight
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            // Rect, pivot, pixels per unit, extrude and mesh type are ignored; only the texture is
            // kept.
            return new Sprite { texture = texture };
        }
    }

    public class RenderTexture : Object
    {
        public static RenderTexture active;
        public int width { get; }
        public int height { get; }
        internal readonly byte[] pixels;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }
    }

    /// <summary>
    /// RGBA32 pixels, read from the active render texture and written to and from real PNG data.
    /// </summary>
    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }
        private byte[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int from = (((int)source.y + y) * rt.width + (int)source.x + x) * 4;
                    int to = ((destY + y) * width + destX + x) * 4;
                    if (from + 4 <= rt.pixels.Length && to + 4 <= pixels.Length)
                    {
                        Array.Copy(rt.pixels, from, pixels, to, 4);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing, because pixels written by ReadPixels or LoadImage count at once, where
        /// Unity needs Apply to send them to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                raw.Write(pixels, y * width * 4, width * 4);
            }
            var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(zlib);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>
        /// Reads an 8-bit RGBA PNG; false for anything else.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            // Unity's LoadImage also reads JPG and other PNG colour types; here those give false
            // and the texture keeps its old size and pixels.
            if (data.Length < 33 || data[1] != 'P' || data[24] != 8 || data[25] != 6)
            {
                return false;
            }
            int w = ReadInt(data, 16);
            int h = ReadInt(data, 20);
            var idat = new MemoryStream();
            for (int at = 8; at + 8 <= data.Length;)
            {
                int length = ReadInt(data, at);
                if (Encoding.ASCII.GetString(data, at + 4, 4) == "IDAT")
                {
                    idat.Write(data, at + 8, length);
                }
                at += length + 12;
            }
            idat.Position = 0;
            var raw = new MemoryStream();
            using (var zlib = new ZLibStream(idat, CompressionMode.Decompress))
            {
                zlib.CopyTo(raw);
            }
            byte[] rows = raw.ToArray();
            int stride = w * 4;
            var image = new byte[w * h * 4];
            var previous = new byte[stride];
            for (int y = 0; y < h; y++)
            {
                int filter = rows[y * (stride + 1)];
                var line = new byte[stride];
                Array.Copy(rows, y * (stride + 1) + 1, line, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int left = i >= 4 ? line[i - 4] : 0;
                    int up = previous[i];
                    int upLeft = i >= 4 ? previous[i - 4] : 0;
                    line[i] = (byte)(line[i] + filter switch
                    {
                        1 => left,
                        2 => up,
                        3 => (left + up) / 2,
                        4 => Paeth(left, up, upLeft),
                        _ => 0
                    });
                }
                Array.Copy(line, 0, image, (h - 1 - y) * stride, stride);
                previous = line;
            }
            width = w;
            height = h;
            pixels = image;
            return true;
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a);
            int pb = Math.Abs(p - b);
            int pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        private static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            return ~crc;
        }

        private static int ReadInt(byte[] data, int at)
        {
            return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
        }

        private static void WriteInt(byte[] data, int at, int value)
        {
            data[at] = (byte)(value >> 24);
            data[at + 1] = (byte)(value >> 16);
            data[at + 2] = (byte)(value >> 8);
            data[at + 3] = (byte)value;
        }

        private static void WriteChunk(Stream png, string type, byte[] body)
        {
            var head = new byte[4];
            WriteInt(head, 0, body.Length);
            png.Write(head);
            byte[] typed = Encoding.ASCII.GetBytes(type).Concat(body).ToArray();
            png.Write(typed);
            WriteInt(head, 0, (int)Crc32(typed));
            png.Write(head);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset(string text)
        {
            this.text = text;
        }
    }

    /// <summary>
    /// This stand-in's bundle form is a folder (or a zip) of asset files, named by their file names.
    /// </summary>
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, byte[]> assets = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public static AssetBundle LoadFromFile(string path)
        {
            if (!Directory.Exists(path))
            {
                return null;
            }
            var bundle = new AssetBundle();
            foreach (string file in Directory.GetFiles(path))
            {
                bundle.assets[Path.GetFileName(file)] = File.ReadAllBytes(file);
            }
            return bundle;
        }

        internal static AssetBundle LoadFromZip(byte[] data)
        {
            var bundle = new AssetBundle();
            using (var zip = new ZipArchive(new MemoryStream(data)))
            {
                foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.Name.Length > 0))
                {
                    var content = new MemoryStream();
                    using (Stream stream = entry.Open())
                    {
                        stream.CopyTo(content);
                    }
                    bundle.assets[entry.Name] = content.ToArray();
                }
            }
            return bundle;
        }

        public string[] GetAllAssetNames()
        {
            // Bare file names, not the lower-case asset paths that Unity's bundles list.
            return assets.Keys.OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            // Every asset comes back as a TextAsset of its bytes read as UTF-8, so asking for
            // another type fails the cast instead of giving null as in Unity.
            return assets.TryGetValue(name, out byte[] data) ? (T)(Object)new TextAsset(Encoding.UTF8.GetString(data)) : null;
        }
    }
}
