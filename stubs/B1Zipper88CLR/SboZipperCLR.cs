// Stand-in for the outside zip component (namespace B1, class SboZipperCLR), which can't be had
// here: the two calls the runtime makes, handed to System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;

namespace B1
{
    public class SboZipperCLR
    {
        /// <summary>Extracts every entry of the zip into destDir; 0 on success, 1 on failure.</summary>
        public int Extract(string zipFile, string destDir)
        {
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(zipFile))
                {
                    string root = Path.GetFullPath(destDir) + Path.DirectorySeparatorChar;
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        string target = Path.GetFullPath(Path.Combine(root, entry.FullName.Replace('\\', '/')));
                        if (entry.FullName.EndsWith("/")) { Directory.CreateDirectory(target); continue; }
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                    }
                }
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        /// <summary>Zips the first count names (files or folders under baseDir) into zipFile.</summary>
        public int Compress(string baseDir, string[] names, int count, string zipFile)
        {
            if (File.Exists(zipFile)) File.Delete(zipFile);
            using (ZipArchive zip = ZipFile.Open(zipFile, ZipArchiveMode.Create))
            {
                for (int i = 0; i < count; i++)
                {
                    string path = Path.Combine(baseDir, names[i]);
                    if (Directory.Exists(path))
                    {
                        foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                            zip.CreateEntryFromFile(file, file.Substring(baseDir.Length).TrimStart(Path.DirectorySeparatorChar).Replace('\\', '/'));
                    }
                    else
                    {
                        zip.CreateEntryFromFile(path, names[i]);
                    }
                }
            }
            return 0;
        }
    }
}
