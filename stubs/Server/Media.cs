// Stand-in for the panels' picture and stream hosts: a blank PNG for every picture, and generated
// audio (WAV: a PCM header, then a tone) for every stream. Live streams never end and are sent as
// they are generated; movies, episodes and catch-up have their length and answer Range requests.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
    internal static class Media
    {
        public const int SampleRate = 8000;
        private const int HeaderSize = 44;

        /// <summary>How far a live stream runs ahead of real time. VLC reads some 100 KB while it probes a live
        /// stream for its format (64 KB are not enough), so the first 160 KB go out at once.</summary>
        private const int LiveLeadSeconds = 20;

        /// <summary>A 2x2 grey PNG.</summary>
        public static readonly byte[] BlankPng = MakePng(2, 2);

        private static byte[] MakePng(int width, int height)
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });

            byte[] header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8;  // bit depth
            header[9] = 2;  // colour type: RGB
            WriteChunk(png, "IHDR", header);

            MemoryStream raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0); // filter: none
                for (int x = 0; x < width * 3; x++)
                {
                    raw.WriteByte(0x80);
                }
            }
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(zlib);
            }
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] length = new byte[4];
            WriteBigEndian(length, 0, (uint)data.Length);
            png.Write(length);
            byte[] typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(typeAndData, 0);
            data.CopyTo(typeAndData, 4);
            png.Write(typeAndData);
            byte[] crc = new byte[4];
            WriteBigEndian(crc, 0, Crc32(typeAndData));
            png.Write(crc);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }

        /// <summary>The 44-byte header of 8 kHz, 8-bit, mono PCM; dataLength uint.MaxValue - 44 for a stream
        /// without end.</summary>
        private static byte[] WavHeader(uint dataLength)
        {
            byte[] h = new byte[HeaderSize];
            Encoding.ASCII.GetBytes("RIFF").CopyTo(h, 0);
            BitConverter.GetBytes(dataLength + 36).CopyTo(h, 4);
            Encoding.ASCII.GetBytes("WAVEfmt ").CopyTo(h, 8);
            BitConverter.GetBytes(16).CopyTo(h, 16);
            BitConverter.GetBytes((short)1).CopyTo(h, 20);          // PCM
            BitConverter.GetBytes((short)1).CopyTo(h, 22);          // mono
            BitConverter.GetBytes(SampleRate).CopyTo(h, 24);
            BitConverter.GetBytes(SampleRate).CopyTo(h, 28);        // bytes per second
            BitConverter.GetBytes((short)1).CopyTo(h, 32);          // block align
            BitConverter.GetBytes((short)8).CopyTo(h, 34);          // bits per sample
            Encoding.ASCII.GetBytes("data").CopyTo(h, 36);
            BitConverter.GetBytes(dataLength).CopyTo(h, 40);
            return h;
        }

        /// <summary>Sample i of a tone at the frequency; with beeps the tone sounds for the first half of
        /// each second only.</summary>
        private static byte Sample(long i, double frequency, bool beeps)
        {
            if (beeps && i % SampleRate >= SampleRate / 2)
            {
                return 128;
            }
            return (byte)(128 + 40 * Math.Sin(2 * Math.PI * frequency * i / SampleRate));
        }

        private static void Fill(byte[] buffer, int count, long position, byte[] header, double frequency, bool beeps)
        {
            for (int i = 0; i < count; i++)
            {
                long p = position + i;
                buffer[i] = p < HeaderSize ? header[p] : Sample(p - HeaderSize, frequency, beeps);
            }
        }

        /// <summary>A WAV of the given length, whole or the asked byte range.</summary>
        public static async Task SendClip(Exchange ex, long seconds, double frequency, bool beeps, CancellationToken cancel)
        {
            long dataLength = seconds * SampleRate;
            long total = HeaderSize + dataLength;
            byte[] header = WavHeader((uint)dataLength);
            HttpListenerResponse response = ex.context.Response;
            response.ContentType = "audio/wav";
            response.AddHeader("Accept-Ranges", "bytes");

            long from = 0;
            long to = total - 1;
            string range = ex.Header("Range");
            if (!string.IsNullOrEmpty(range) && range.StartsWith("bytes=") && !range.Contains(","))
            {
                string[] ends = range.Substring(6).Split('-');
                bool ok;
                if (ends[0].Length == 0)
                {
                    ok = long.TryParse(ends[1], out long suffix);
                    from = Math.Max(0, total - suffix);
                }
                else
                {
                    ok = long.TryParse(ends[0], out from);
                    if (ok && ends.Length > 1 && ends[1].Length > 0)
                    {
                        ok = long.TryParse(ends[1], out to);
                        to = Math.Min(to, total - 1);
                    }
                }
                if (!ok || from >= total || from > to)
                {
                    response.StatusCode = 416;
                    response.AddHeader("Content-Range", "bytes */" + total);
                    response.ContentLength64 = 0;
                    response.OutputStream.Close();
                    return;
                }
                response.StatusCode = 206;
                response.AddHeader("Content-Range", "bytes " + from + "-" + to + "/" + total);
            }
            else
            {
                response.StatusCode = 200;
            }

            response.ContentLength64 = to - from + 1;
            if (ex.method == "HEAD")
            {
                response.OutputStream.Close();
                return;
            }

            byte[] buffer = new byte[32768];
            long position = from;
            while (position <= to)
            {
                int count = (int)Math.Min(buffer.Length, to - position + 1);
                Fill(buffer, count, position, header, frequency, beeps);
                await response.OutputStream.WriteAsync(buffer, 0, count, cancel);
                position += count;
            }
            response.OutputStream.Close();
        }

        /// <summary>A WAV without end, sent as it is generated (LiveLeadSeconds ahead of real time) until the
        /// client goes away or the server stops.</summary>
        public static async Task SendLive(Exchange ex, double frequency, CancellationToken cancel)
        {
            HttpListenerResponse response = ex.context.Response;
            response.StatusCode = 200;
            response.ContentType = "audio/wav";
            if (ex.method == "HEAD")
            {
                response.OutputStream.Close();
                return;
            }
            response.SendChunked = true;

            byte[] header = WavHeader(uint.MaxValue - HeaderSize);
            byte[] buffer = new byte[SampleRate / 4];
            Stopwatch clock = Stopwatch.StartNew();
            long position = 0;
            try
            {
                while (!cancel.IsCancellationRequested)
                {
                    long due = HeaderSize + (long)((clock.Elapsed.TotalSeconds + LiveLeadSeconds) * SampleRate);
                    if (position >= due)
                    {
                        await Task.Delay(100, cancel);
                        continue;
                    }
                    int count = (int)Math.Min(buffer.Length, due - position);
                    Fill(buffer, count, position, header, frequency, true);
                    await response.OutputStream.WriteAsync(buffer, 0, count, cancel);
                    await response.OutputStream.FlushAsync(cancel);
                    position += count;
                }
            }
            finally
            {
                response.Abort();
            }
        }
    }
}
