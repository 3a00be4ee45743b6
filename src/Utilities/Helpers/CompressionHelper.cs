/*
 * Compresses a byte array with Ionic.Zlib raw Deflate at its fastest level; null input returns
 * null.
 */
using System.IO;
using Ionic.Zlib;

namespace FENLEVIA.App.Utilities.Helpers
{
    public class CompressionHelper
    {

        public static byte[] DeflateByte(byte[] str)
        {
            if (str == null)
            {
                return null;
            }

            using (var outputStream = new MemoryStream())
            {
                using (var compressor = new DeflateStream(outputStream, CompressionMode.Compress, CompressionLevel.BestSpeed))
                {
                    compressor.Write(str, 0, str.Length);
                }
                // Read only after the compressor is disposed, which flushes its final block into
                // the buffer.
                return outputStream.ToArray();
            }
        }
    }
}
