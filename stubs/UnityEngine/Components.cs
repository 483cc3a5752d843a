// Stand-in for Unity's renderers, assets, colliders, camera, animator and audio components: plain
// state holders that draw nothing and play no sound. See README.md, "Stand-ins".
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material((Shader)null);
        public string sortingLayerName = "Default";
        public int sortingOrder = 0;

        public virtual Bounds bounds
        {
            // A zero-size box at the transform, where Unity's is the world-space box of what the
            // renderer draws.
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                    return base.bounds;
                Vector3 s = transform.lossyScale;
                Vector3 size = sprite.bounds.size;
                return new Bounds(transform.position, new Vector3(size.x * s.x, size.y * s.y, size.z * s.z));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat
    {
        ARGB32,
        RGBA32,
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        /// <summary>Takes the size from a PNG header; the pixels are not kept.</summary>
        public bool LoadImage(byte[] data)
        {
            // Anything but a PNG gives false, where Unity's also loads JPG data.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
                return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }

        /// <summary>A valid PNG of this size, every pixel blank.</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + width * 4];
                for (int y = 0; y < height; y++)
                    z.Write(row, 0, row.Length);
            }

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            _PutInt(header, 0, width);
            _PutInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            _WriteChunk(png, "IHDR", header);
            _WriteChunk(png, "IDAT", raw.ToArray());
            _WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void _PutInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        private static void _WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] chunk = new byte[8 + data.Length + 4];
            _PutInt(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++)
                chunk[4 + i] = (byte)type[i];
            Array.Copy(data, 0, chunk, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            _PutInt(chunk, 8 + data.Length, (int)~crc);
            s.Write(chunk, 0, chunk.Length);
        }
    }

    public class Sprite : Object
    {
        private Texture2D m_texture;
        private Rect m_rect;
        private float m_pixelsPerUnit = 1f;

        /// <summary>A blank sprite, as Resources gives: one unit square.</summary>
        public Sprite()
        {
            m_texture = new Texture2D(1, 1);
            m_rect = new Rect(0, 0, 1, 1);
        }

        /// <summary>
        /// The pivot is ignored, so bounds stay centred on the origin, where Unity's shift with the
        /// pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.m_texture = texture;
            s.m_rect = rect;
            s.m_pixelsPerUnit = pixelsPerUnit;
            return s;
        }

        public Texture2D texture
        {
            get { return m_texture; }
        }

        public Bounds bounds
        {
            get { return new Bounds(Vector3.zero, new Vector3(m_rect.width / m_pixelsPerUnit, m_rect.height / m_pixelsPerUnit, 0f)); }
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            Shader s = new Shader();
            s.name = name;
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 center = Vector2.zero;
        public Vector2 size = Vector2.one;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool isOrthoGraphic = true;

        public static Camera main
        {
            get
            {
                // With no camera tagged MainCamera this falls back to the first camera found,
                // where Unity's gives null.
                Camera found = null;
                foreach (GameObject root in GameObject.Roots)
                {
                    foreach (Camera c in root.GetComponentsInChildren<Camera>())
                    {
                        if (c.tag == "MainCamera")
                            return c;
                        if (found == null)
                            found = c;
                    }
                }
                return found;
            }
        }

        private float _UnitsPerPixel
        {
            get { return orthographicSize * 2f / Screen.height; }
        }

        /// <summary>
        /// Always treated as orthographic with no rotation, whatever isOrthoGraphic says, where
        /// Unity's handles perspective cameras too.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float u = _UnitsPerPixel;
            return new Vector3(c.x + (p.x - Screen.width * 0.5f) * u, c.y + (p.y - Screen.height * 0.5f) * u, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float u = _UnitsPerPixel;
            return new Vector3((p.x - c.x) / u + Screen.width * 0.5f, (p.y - c.y) / u + Screen.height * 0.5f, p.z - c.z);
        }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;

        public void Play(string stateName)
        {
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop = false;
        public bool playOnAwake = true;
        public float time = 0f;
        private bool m_isPlaying = false;

        public bool isPlaying
        {
            get { return m_isPlaying; }
        }

        /// <summary>
        /// Nothing plays: time doesn't advance, and isPlaying stays true until Pause or Stop, even
        /// past the clip's end. Unity's turns false when a clip that doesn't loop ends.
        /// </summary>
        public void Play()
        {
            m_isPlaying = true;
        }

        public void Pause()
        {
            m_isPlaying = false;
        }

        public void Stop()
        {
            m_isPlaying = false;
            time = 0f;
        }
    }

    public class AudioListener : Behaviour
    {
    }
}
