using System;
using System.Collections.Generic;
using System.IO;

namespace B1CRBridge
{
    /// <summary>
    /// Hands out temporary files and deletes them on Close.
    /// </summary>
    public class TempFileManager
    {
        private readonly List<string> m_files = new List<string>();

        /// <summary>
        /// A new, empty temp file for layout XML.
        /// </summary>
        public string GetPldXmlFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "PLD_" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, "");
            m_files.Add(file);
            return file;
        }

        public void Close()
        {
            foreach (string file in m_files)
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
            m_files.Clear();
        }
    }
}
