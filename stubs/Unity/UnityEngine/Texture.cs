// Stand-in for UnityEngine's textures and materials: Texture, Texture2D (pixels kept in memory,
// LoadImage / EncodeToPNG / EncodeToJPG through SixLabors.ImageSharp), RenderTexture and
// Graphics.Blit (a resampling copy), Sprite, and Material (plain: keeps the values set).
using System;
using System.Collections.Generic;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    public class Texture : Object
    {
        /// <summary>Pixels in Unity's order: row 0 is the bottom row.</summary>
        internal Color32[] m_Pixels = new Color32[0];
        internal int m_Width, m_Height;
        public virtual int width { get => m_Width; set => Resize(value, m_Height); }
        public virtual int height { get => m_Height; set => Resize(m_Width, value); }
        internal void Resize(int w, int h) { m_Width = Math.Max(0, w); m_Height = Math.Max(0, h); m_Pixels = new Color32[m_Width * m_Height]; }
        internal override void OnCloned(Object original) => m_Pixels = (Color32[])m_Pixels.Clone();

        internal Image<Rgba32> ToImage()
        {
            var img = new Image<Rgba32>(Math.Max(1, m_Width), Math.Max(1, m_Height));
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    var c = m_Pixels[y * m_Width + x];
                    img[x, m_Height - 1 - y] = new Rgba32(c.r, c.g, c.b, c.a);
                }
            return img;
        }
        internal void FromImage(Image<Rgba32> img)
        {
            Resize(img.Width, img.Height);
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    var p = img[x, m_Height - 1 - y];
                    m_Pixels[y * m_Width + x] = new Color32(p.R, p.G, p.B, p.A);
                }
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) => Resize(width, height);

        public Color32[] GetPixels32() => GetPixels32(0);
        /// <summary>
        /// The mip level is ignored and the full-size pixels always come back, unlike Unity, which
        /// returns the pixels of the requested mip level.
        /// </summary>
        public Color32[] GetPixels32(int miplevel) => (Color32[])m_Pixels.Clone();
        public void SetPixels32(Color32[] colors) => SetPixels32(colors, 0);
        public void SetPixels32(Color32[] colors, int miplevel)
        {
            if (colors.Length != m_Pixels.Length) throw new ArgumentException("Texture2D.SetPixels32: size of data to be filled was larger than the size of data to be set.");
            Array.Copy(colors, m_Pixels, colors.Length);
        }
        /// <summary>The block's pixels, row by row from the bottom.</summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
            return r;
        }
        public void SetPixels(Color[] colors)
        {
            if (colors.Length != m_Pixels.Length) throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data to be set.");
            for (int i = 0; i < colors.Length; i++) m_Pixels[i] = colors[i];
        }
        /// <summary>
        /// Apply does nothing in this stub, unlike Unity, which uploads pixel changes to the GPU;
        /// here later reads see SetPixels changes at once without it.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public bool Reinitialize(int width, int height) { Resize(width, height); return true; }

        /// <summary>Decodes PNG/JPG (and the other ImageSharp formats) into this texture; false if the data is not an image.</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        /// <summary>
        /// markNonReadable is ignored, so the pixels stay readable; in Unity, true drops the CPU
        /// copy and later pixel reads fail.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            try { using (var img = Image.Load<Rgba32>(data)) FromImage(img); return true; }
            catch (Exception) { Resize(8, 8); for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color32(255, 0, 0, 255); return false; }
        }
        public byte[] EncodeToPNG()
        {
            using (var img = ToImage()) using (var ms = new MemoryStream()) { img.SaveAsPng(ms); return ms.ToArray(); }
        }
        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality)
        {
            using (var img = ToImage()) using (var ms = new MemoryStream()) { img.SaveAsJpeg(ms, new JpegEncoder { Quality = Mathf.Clamp(quality, 1, 100) }); return ms.ToArray(); }
        }
        /// <summary>Copies pixels from RenderTexture.active (source rect) to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var rt = RenderTexture.active;
            if (rt == null) return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx < rt.m_Width && sy < rt.m_Height && dx < m_Width && dy < m_Height) m_Pixels[dy * m_Width + dx] = rt.m_Pixels[sy * rt.m_Width + sx];
                }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public Experimental.Rendering.GraphicsFormat depthStencilFormat { get; set; }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { Resize(width, height); this.depth = depth; this.format = format; }
        /// <summary>
        /// Always builds a new texture and ReleaseTemporary below does nothing, unlike Unity, which
        /// pools temporary render textures and reuses released ones.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default) => new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        /// <summary>Copies the source into dest, resampled to dest's size.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (source == null || dest == null) return;
            using (var img = source.ToImage())
            {
                int w = dest.m_Width, h = dest.m_Height;
                if (w != img.Width || h != img.Height) img.Mutate(x => x.Resize(Math.Max(1, w), Math.Max(1, h), KnownResamplers.Triangle));
                dest.FromImage(img);
            }
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture?.name ?? "" };
    }

    /// <summary>Plain material: keeps the values set on it.</summary>
    public class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        internal Material() { }
        public Material(Material source) { props = new Dictionary<string, object>(source.props); name = source.name; }
        internal override void OnCloned(Object original) => props = new Dictionary<string, object>(props);
        public void SetFloat(string name, float value) => props[name] = value;
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out var v) && v is Color c ? c : Color.white;
        public float GetFloat(string name) => props.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => props.TryGetValue(name, out var v) ? v as Texture : null;
    }
}
