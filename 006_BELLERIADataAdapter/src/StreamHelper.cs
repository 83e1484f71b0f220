/*
 * Small stream utilities. SaveToFile copies a whole stream into a file. ReadString and ReadBytes
 * wrap text or bytes in a MemoryStream whose position is left after the last byte written.
 */
using System.Text;
using System.IO;

namespace BELLERIA.Data.Adapter
{
    class StreamHelper
    {
        /// <summary>
        /// Rewinds s first, so streams left at their end by ReadString or ReadBytes are saved in
        /// full; an existing file is overwritten.
        /// </summary>
        public static void SaveToFile(Stream s, string filePath)
        {
            using (FileStream outStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                byte[] buffer = new byte[64 * 1024];
                s.Seek(0, SeekOrigin.Begin);
                int read = 0;
                while ((read = s.Read(buffer, 0, buffer.Length)) > 0)
                {
                    outStream.Write(buffer, 0, read);
                }
            }
        }

        public static Stream ReadString(string strContent)
        {
            MemoryStream s = new MemoryStream();
            // Encoding.Unicode stores the text as UTF-16 little-endian, two bytes per char for
            // most text.
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(strContent);
            s.Write(bytes, 0, bytes.Length);
            return s;
        }

        public static Stream ReadBytes(byte[] bytes)
        {
            MemoryStream s = new MemoryStream();
            s.Write(bytes, 0, bytes.Length);
            return s;
        }
    }
}
