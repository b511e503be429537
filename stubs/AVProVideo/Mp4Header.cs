// Stand-in for what AVPro Video's decoder learns when it opens a file (RenderHeads asset, not available
// here): duration, frame size and frame count read from an MP4's boxes (moov/mvhd, trak/tkhd, stbl/stsz or stts).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RenderHeads.Media.AVProVideo
{
    internal sealed class Mp4Header
    {
        public double Duration;
        public int Width, Height, FrameCount;

        /// <summary>The header of the file's first video track, or null when the file has none.</summary>
        public static Mp4Header Read(string path)
        {
            using var file = File.OpenRead(path);
            var head = new byte[16];
            while (file.Length - file.Position >= 8)
            {
                long start = file.Position;
                file.ReadExactly(head, 0, 8);
                long size = BinaryPrimitives.ReadUInt32BigEndian(head);
                int headerSize = 8;
                if (size == 1)
                {
                    file.ReadExactly(head, 8, 8);
                    size = (long)BinaryPrimitives.ReadUInt64BigEndian(head.AsSpan(8));
                    headerSize = 16;
                }
                else if (size == 0)
                {
                    size = file.Length - start;
                }
                if (size < headerSize || start + size > file.Length) return null;
                if (Encoding.ASCII.GetString(head, 4, 4) == "moov")
                {
                    var moov = new byte[size - headerSize];
                    file.ReadExactly(moov);
                    return ReadMoov(moov);
                }
                file.Position = start + size;
            }
            return null;
        }

        private static Mp4Header ReadMoov(byte[] d)
        {
            var header = new Mp4Header();
            bool hasVideo = false;
            foreach (var (type, start, end) in Boxes(d, 0, d.Length))
            {
                if (type == "mvhd")
                {
                    bool v1 = d[start] == 1;
                    int p = start + (v1 ? 20 : 12);
                    uint timescale = BE32(d, p);
                    ulong duration = v1 ? BinaryPrimitives.ReadUInt64BigEndian(d.AsSpan(p + 4)) : BE32(d, p + 4);
                    header.Duration = timescale == 0 ? 0 : (double)duration / timescale;
                }
                else if (type == "trak" && !hasVideo)
                {
                    hasVideo = ReadVideoTrack(d, start, end, header);
                }
            }
            return hasVideo ? header : null;
        }

        private static bool ReadVideoTrack(byte[] d, int start, int end, Mp4Header header)
        {
            bool video = false;
            int width = 0, height = 0, frames = 0;
            foreach (var (type, s, e) in Boxes(d, start, end))
            {
                if (type == "tkhd")
                {
                    // Width and height are 16.16 fixed point after the version-sized times, ids, layer, volume and matrix.
                    int p = s + (d[s] == 1 ? 88 : 76);
                    width = (int)(BE32(d, p) >> 16);
                    height = (int)(BE32(d, p + 4) >> 16);
                }
                else if (type == "mdia")
                {
                    foreach (var (mtype, ms, me) in Boxes(d, s, e))
                    {
                        if (mtype == "hdlr") video = Encoding.ASCII.GetString(d, ms + 8, 4) == "vide";
                        else if (mtype == "minf") frames = CountSamples(d, ms, me);
                    }
                }
            }
            if (!video) return false;
            header.Width = width;
            header.Height = height;
            header.FrameCount = frames;
            return true;
        }

        private static int CountSamples(byte[] d, int start, int end)
        {
            int fromStts = 0;
            foreach (var (type, s, e) in Boxes(d, start, end))
            {
                if (type == "stbl") return CountSamples(d, s, e);
                if (type == "stsz") return (int)BE32(d, s + 8);
                if (type == "stts")
                {
                    uint entries = BE32(d, s + 4);
                    for (int i = 0; i < entries; i++) fromStts += (int)BE32(d, s + 8 + i * 8);
                }
            }
            return fromStts;
        }

        private static uint BE32(byte[] d, int p) => BinaryPrimitives.ReadUInt32BigEndian(d.AsSpan(p));

        /// <summary>The child boxes in d[start..end): type, content start and end.</summary>
        private static IEnumerable<(string type, int start, int end)> Boxes(byte[] d, int start, int end)
        {
            for (int p = start; p + 8 <= end;)
            {
                long size = BE32(d, p);
                int headerSize = 8;
                if (size == 1)
                {
                    size = (long)BinaryPrimitives.ReadUInt64BigEndian(d.AsSpan(p + 8));
                    headerSize = 16;
                }
                else if (size == 0)
                {
                    size = end - p;
                }
                if (size < headerSize || p + size > end) yield break;
                yield return (Encoding.ASCII.GetString(d, p + 4, 4), p + headerSize, (int)(p + size));
                p += (int)size;
            }
        }
    }
}
