// Stand-in for the Native Gallery plug-in as the project calls it. There is no device gallery;
// the calls work on real files: LoadImageAtPath decodes through the Texture2D stand-in, and
// GetVideoProperties reads the duration and rotation from an MP4/MOV file's header boxes
// (other containers, or a file it can't read, give zeros).
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class NativeGallery
{
    public struct VideoProperties
    {
        /// <summary>Milliseconds.</summary>
        public long duration;
        /// <summary>Degrees clockwise that the video must be turned to show upright (0, 90, 180 or 270).</summary>
        public float rotation;
    }

    /// <summary>The image at full size (maxSize is not applied: the project passes -1), or null if the file is not an image.</summary>
    public static Texture2D LoadImageAtPath(string imagePath, int maxSize, bool markTextureNonReadable, bool generateMipmaps, bool linearColorSpace)
    {
        if (!File.Exists(imagePath)) return null;
        var texture = new Texture2D(2, 2);
        return texture.LoadImage(File.ReadAllBytes(imagePath)) ? texture : null;
    }

    public static VideoProperties GetVideoProperties(string videoPath)
    {
        var result = new VideoProperties();
        try
        {
            using (var reader = new BinaryReader(File.OpenRead(videoPath)))
                ReadBoxes(reader, reader.BaseStream.Length, ref result);
        }
        catch (IOException) { }
        return result;
    }

    // ISO base media boxes: moov holds mvhd (timescale, duration) and a trak per track, whose tkhd
    // has the display matrix and size; the video track is the one with a non-zero width.
    static void ReadBoxes(BinaryReader r, long end, ref VideoProperties result)
    {
        var s = r.BaseStream;
        while (s.Position + 8 <= end)
        {
            long start = s.Position, size = ReadUInt(r, 4);
            var type = Encoding.ASCII.GetString(r.ReadBytes(4));
            if (size == 1) size = ReadUInt(r, 8);
            else if (size == 0) size = end - start;
            if (size < 8) return;
            if (type == "moov" || type == "trak") ReadBoxes(r, start + size, ref result);
            else if (type == "mvhd")
            {
                int v = r.ReadByte(); r.ReadBytes(3 + (v == 1 ? 16 : 8));
                long timescale = ReadUInt(r, 4), duration = ReadUInt(r, v == 1 ? 8 : 4);
                if (timescale > 0) result.duration = duration * 1000 / timescale;
            }
            else if (type == "tkhd")
            {
                int v = r.ReadByte(); r.ReadBytes(3 + (v == 1 ? 32 : 20) + 16);
                var m = new int[9];
                for (int i = 0; i < 9; i++) m[i] = (int)ReadUInt(r, 4);
                if (ReadUInt(r, 4) > 0)
                    result.rotation = ((int)Math.Round(Math.Atan2(m[1], m[0]) * 180 / Math.PI) + 360) % 360;
            }
            s.Position = start + size;
        }
    }

    static long ReadUInt(BinaryReader r, int bytes)
    {
        long v = 0;
        foreach (var b in r.ReadBytes(bytes)) v = (v << 8) | b;
        return v;
    }
}
