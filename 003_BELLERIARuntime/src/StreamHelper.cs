/*
 * Helpers that move data between streams, files, strings and byte arrays, plus a lookup from
 * integer codes to Encoding objects. The MemoryStreams handed back belong to the caller, who has
 * to dispose them.
 */
using System.IO;
using System.Text;
using System.Xml.Schema;

namespace BELLERIA.Runtime
{
    public class StreamHelper
    {
        public static void SaveToFile(Stream s, string filePath)
        {
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                byte[] buffer = new byte[65536]; //64K
                // Copies from the start whatever the current position, so s must be seekable; the
                // target file is created or overwritten.
                s.Seek(0, SeekOrigin.Begin);
                int read;
                while ((read = s.Read(buffer, 0, buffer.Length)) > 0)
                {
                    fs.Write(buffer, 0, read);
                }
            }
        }

        public static void SaveToFile(Stream s, string filePath, Encoding encoding)
        {
            using (TextWriter tw = new StreamWriter(filePath, false, encoding))
            {
                // Treats the first three bytes of s as a UTF-8 BOM and drops them: a 10-byte
                // stream gives a 7-byte buffer, decoded as UTF-8 and written out in the given
                // encoding, which may put its own BOM in front.
                byte[] buffer = new byte[s.Length - 3]; //content sub BOM(0xEF 0xBB 0xBF)
                s.ReadByte();
                s.ReadByte();
                s.ReadByte(); //move the pointer position to point at char after BOM							
                s.Read(buffer, 0, buffer.Length);
                string content = Encoding.UTF8.GetString(buffer);
                tw.Write(content);
            }
        }

        public static Stream ReadString(string strContent)
        {
            MemoryStream s = new MemoryStream();
            // Encoding.UTF8.GetBytes emits no BOM, so the stream holds only the string's bytes.
            byte[] buffer = Encoding.UTF8.GetBytes(strContent);
            s.Write(buffer, 0, buffer.Length);
            return s; //be careful of system resource utilization
        }

        public static Stream ReadBytes(byte[] bytes)
        {
            MemoryStream s = new MemoryStream();
            s.Write(bytes, 0, bytes.Length);
            // Rewinds so the caller can read the bytes straight away.
            s.Seek(0, SeekOrigin.Begin);
            return s;//be careful of system resource utilization
        }

        public static Encoding GetEncoding(int encode)
        {
            Encoding eh = null;
            // Codes below 60000 go to the platform code-page lookup, which throws for pages it
            // does not know; 65001 and 65002 give UTF-8 with and without a BOM, 70000 and 70002
            // little-endian UTF-16 and 70001 big-endian, each with a BOM; any other code returns
            // null.
            if (encode < 60000)
            {
                eh = Encoding.GetEncoding(encode);
            }
            else if (encode == 65001)
            {
                eh = new UTF8Encoding(true);
            }
            else if (encode == 65002)
            {
                eh = new UTF8Encoding(false);
            }
            else if (encode == 70000)
            {
                eh = new UnicodeEncoding(false, true);
            }
            else if (encode == 70001)
            {
                eh = new UnicodeEncoding(true, true);
            }
            else if (encode == 70002)
            {
                eh = new UnicodeEncoding(false, true);
            }
            return eh;
        }
    }
}
