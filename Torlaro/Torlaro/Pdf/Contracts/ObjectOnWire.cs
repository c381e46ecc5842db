/*
 * Turns objects into text for transport and back. SerializeEncode writes JSON with Newtonsoft and
 * wraps its UTF-8 bytes in Base64, and the DecodeDeserialize overloads undo both steps in reverse
 * order. A separate pair, ZipToString and UnzipToString, GZip-compresses UTF-8 text before Base64
 * and reverses that, both sharing the private CopyTo buffer loop. The two pairs are not
 * interchangeable: one yields Base64 of plain text, the other Base64 of a GZip stream.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using System.IO;
using System.IO.Compression;

namespace Torlaro.Pdf.Contracts
{
    public static class ObjectOnWire
    {
        public static string SerializeEncode<T>(T obj)
        {
            var arg = JsonConvert.SerializeObject(obj);
            var wire = Encode(arg);
            return wire;
        }

        public static T DecodeDeserialize<T>(string arg)
        {
            var wire = Decode(arg);
            T obj = JsonConvert.DeserializeObject<T>(wire);
            return obj;
        }

        /// <summary>
        /// Non-generic form for callers that know the target type only at run time.
        /// </summary>
        public static object DecodeDeserialize(string arg, Type type)
        {
            var wire = Decode(arg);
            object obj = JsonConvert.DeserializeObject(wire, type);
            return obj;
        }

        /// <summary>
        /// Convert.FromBase64String throws FormatException when the input is not valid Base64.
        /// </summary>
        public static string Decode(string arg)
        {
            // Convert the base64 string to an array of bytes
            byte[] base64Bytes = Convert.FromBase64String(arg);
            // By default the encoding is UTF8
            string encodedString = Encoding.UTF8.GetString(base64Bytes);
            return encodedString;
        }

        public static string Encode(string arg)
        {
            byte[] textBytes = Encoding.UTF8.GetBytes(arg);
            string wire = Convert.ToBase64String(textBytes);
            return wire;
        }

        private static void CopyTo(Stream src, Stream dest)
        {
            byte[] bytes = new byte[4096];

            int cnt;

            // Read returns zero only at end of stream, so each pass writes just the cnt bytes
            // actually read.
            while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0)
            {
                dest.Write(bytes, 0, cnt);
            }
        }

        public static string ZipToString(string str)
        {
            var input = Zip(str);
            return Convert.ToBase64String(input);
        }

        public static string UnzipToString(string str)
        {
            var bytes = Convert.FromBase64String(str);
            return Unzip(bytes);
        }

        static byte[] Zip(string str)
        {
            var bytes = Encoding.UTF8.GetBytes(str);

            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream())
            {
                // Disposing the GZip stream before mso.ToArray flushes the final compressed block;
                // reading mso earlier would give truncated output.
                using (var gs = new GZipStream(mso, CompressionMode.Compress))
                {
                    CopyTo(msi, gs);
                }

                return mso.ToArray();
            }
        }

        static string Unzip(byte[] bytes)
        {
            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream())
            {
                using (var gs = new GZipStream(msi, CompressionMode.Decompress))
                {
                    CopyTo(gs, mso);
                }

                return Encoding.UTF8.GetString(mso.ToArray());
            }
        }
    }
}
