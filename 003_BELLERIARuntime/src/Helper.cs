/*
 * LoggerHelper sets up the shared add-on logger on first use and turns exception chains into text.
 * PackageHelper owns one temp folder per instance for a format package: the constructor creates a
 * unique folder with an EFM subfolder, and UnZip writes the package bytes to EFM.zip and extracts
 * them there, after which the flow, manifest and mapping file paths point at the extracted files.
 * For building a package, the manifest and flow writers are created on first use, tree entries go
 * into the manifest, report and schema files are saved under MappingN folders, and Zip compresses
 * the top-level entries back into EFM.zip. Mapping files are located by querying the manifest by
 * mapping and tree id, with a fallback name pattern.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using BELLERIA.Data.VendorDTR;
using System.Security.Cryptography;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using B1;

/*************************************************************
 * define some helpers to generate  files
 *************************************************************/

namespace BELLERIA.Runtime {
    [ComVisible(false)]
    public class LoggerHelper {
        /// <summary>
        /// Set by Initialize; GetLogger initializes with the id EFMRT if nothing called Initialize
        /// first.
        /// </summary>
        static bool bInitialized = false;

        /// <summary>
        /// Only records the id in Logger; the Logger singleton is built on its first GetLogger
        /// call, so an id set later does not change the file already chosen.
        /// </summary>
        public static void Initialize(string id) {
            VALBETRO.Addon.Logger.Initialize(id);
            bInitialized = true;
        }

        /// <summary>
        /// Logger.GetLogger returns null while its id is empty; the default id avoids that when
        /// Initialize was never called.
        /// </summary>
        public static VALBETRO.Addon.Logger GetLogger() {
            if (!bInitialized) {
                LoggerHelper.Initialize("EFMRT"); 
            }

            return VALBETRO.Addon.Logger.GetLogger();
        }

        /// <summary>
        /// Walks the InnerException chain from the outermost exception, one line per message, and
        /// messages after the first get " -&gt; " before their newline, e.g. outer "A" with inner
        /// "B" gives "A\nB -&gt; \n"; a null ex gives an empty string.
        /// </summary>
        public static string GetInnerExceptionMessage(Exception ex) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            Exception x = ex;
            try {
                while (x != null) {
                    string message = x.Message;
                    if (x != ex)
                        message += " -> ";
                    message += "\n";
                    sb.Append(message);

                    x = x.InnerException;
                }
            }
            catch (Exception exc) {
                LoggerHelper.GetLogger().Error("LoggerHelper.GetInnerExceptionMessage failed, technical info: {0}", exc.Message);
            }

            return sb.ToString();
        }
    }

    public class PackageHelper {
        /// <summary>
        /// File names shared by packing and unpacking; these are writable static fields, so a
        /// change affects every PackageHelper.
        /// </summary>
        public static string FlowFileName = "Flow.xml";
        public static string FormatManifest = "Format.Manifest";
        public static string UIFileName = "UI.xml";
        public static string DataFileName = "Data.txt";
        public static string ZipFileName = "EFM.zip";

        /// <summary>
        /// Element and folder name parts: Mapping plus a mapping id forms a folder such as
        /// Mapping3, and Tree is the manifest element for one tree entry.
        /// </summary>
        public static string Project = "Project";
        public static string Flow = "Flow";
        public static string UI = "UI";
        public static string Data = "Data";
        public static string Mapping = "Mapping";
        public static string Tree = "Tree";

        public string TempFolder = string.Empty;
        public string TempFormatFolder = string.Empty;

        /// <summary>
        /// Every package file except the zip lives in TempFormatFolder; the zip sits one level up
        /// in TempFolder, so zipping the format folder does not pick it up.
        /// </summary>
        public string FlowFilePath { get { return Path.Combine(TempFormatFolder, PackageHelper.FlowFileName); } }
        public string FormatManifestPath { get { return Path.Combine(TempFormatFolder, PackageHelper.FormatManifest); } }
        public string UIFilePath { get { return Path.Combine(TempFormatFolder, PackageHelper.UIFileName); } }
        public string DataFilePath { get { return Path.Combine(TempFormatFolder, PackageHelper.DataFileName); } }
        public string ZipFilePath { get { return Path.Combine(TempFolder, PackageHelper.ZipFileName); } }

        private XmlWriter manifestWriter = null;
        private XmlWriter flowWriter = null;
        private SboZipperCLR zipper = new SboZipperCLR();

        public PackageHelper() {
            // A new GUID per helper gives each instance its own folder, e.g. TEMP/EFM/GUID/EFM, so
            // separate instances do not share files.
            TempFolder = Path.Combine(Path.GetTempPath(), "EFM", System.Guid.NewGuid().ToString());
            TempFormatFolder = Path.Combine(TempFolder, "EFM");
            MakeDir();
        }

        public XmlWriter ManifestWriter {
            get {
                // Created on first access and reused after that; WriteManifestComponent uses the
                // field directly, so ManifestWriter or WriteTreeComponent must run before it.
                if (manifestWriter == null) {
                    manifestWriter = XmlWriter.Create(FormatManifestPath);
                }
                return manifestWriter;
            }
        }

        public XmlWriter FlowWriter {
            get {
                if (flowWriter == null) {
                    flowWriter = XmlWriter.Create(FlowFilePath);
                }
                return flowWriter;
            }
        }

        //make dir
        public string MakeDir() {
            // Errors are logged, not rethrown, and the path is returned whether or not the folder
            // exists.
            try {
                Directory.CreateDirectory(TempFormatFolder);
            }
            catch (System.Threading.ThreadAbortException ex) {
                LoggerHelper.GetLogger().Write("PackageHelper.MakeDir:"+ex.Message, System.Diagnostics.TraceLevel.Error);
            }
            catch (Exception ex) {
                LoggerHelper.GetLogger().Write("PackageHelper.MakeDir:" + ex.Message, System.Diagnostics.TraceLevel.Error);
            }

            return TempFormatFolder;
        }

        //zip
        public string Zip() {
            LoggerHelper.GetLogger().Write("PackageHelper.Zip", System.Diagnostics.TraceLevel.Info);

            List<string> fileNames = new List<string>();

            //add root files

            DirectoryInfo root = new DirectoryInfo(TempFormatFolder);
            // Collects only top-level file and folder names, such as the MappingN folders; each is
            // passed to the zipper relative to TempFormatFolder.
            foreach (FileInfo fi in root.GetFiles()) {
                fileNames.Add(fi.Name);
            }
            foreach (DirectoryInfo di in root.GetDirectories()) {
                fileNames.Add(di.Name);
            }

            zipper.Compress(TempFormatFolder, fileNames.ToArray(), fileNames.Count, ZipFilePath);

            return ZipFilePath;
        }

        //unzip
        //ZipFiles On Disk
        public bool UnZip(Byte[] bytes) {
            // Writes the bytes to ZipFilePath, overwriting any earlier file, then extracts into
            // TempFormatFolder; returns true only when the zipper reports 0. FlowManager ignores
            // the result and opens FlowFilePath next.
            LoggerHelper.GetLogger().Write("PackageHelper.UnZip", System.Diagnostics.TraceLevel.Info);

            // write bytes to file
            FileStream fs = File.Open(ZipFilePath, FileMode.Create);
            fs.Write(bytes, 0, bytes.Length);
            fs.Close();

            int ret = zipper.Extract(ZipFilePath, TempFormatFolder);

            return ret == 0;
        }

        //createfolder
        public string CreateFolder(string folder) {
            DirectoryInfo dir = new DirectoryInfo(TempFormatFolder);
            // folder is relative to TempFormatFolder; an existing subfolder is returned rather
            // than causing an error.
            DirectoryInfo subdir = dir.CreateSubdirectory(folder);

            return subdir.FullName;
        }

        public void WriteManifestComponent(string name, string filePath) {
            manifestWriter.WriteStartElement(name);
            manifestWriter.WriteAttributeString("file", filePath);
            manifestWriter.WriteEndElement();
        }

        public void WriteTreeComponent(string id, string filePath) {
            // The file attribute is stripped of invalid characters, as SaveRPT and SaveXSD do with
            // names.
            filePath = GetValidFileName(filePath);
            ManifestWriter.WriteStartElement(PackageHelper.Tree);
            ManifestWriter.WriteAttributeString("id", id);
            ManifestWriter.WriteAttributeString("file", filePath);
            ManifestWriter.WriteEndElement();
        }

        /// <summary>
        /// Removes every occurrence of each invalid character, e.g. "a/b:c" becomes "abc" on
        /// Windows; path separators count as invalid, so the result is a bare file name.
        /// </summary>
        public static string GetValidFileName(string name) {
            //remove invalid file characters
            char[] inChars = Path.GetInvalidFileNameChars();
            foreach (char c in inChars) {
                int index = name.IndexOf(c);
                while (index != -1) {
                    name = name.Remove(index, 1);
                    index = name.IndexOf(c);
                }
            }
            return name;
        }

        public void SaveRPT(byte[] bytes, String mappingID,String name,String id) {
            name=GetValidFileName(name);
            // Builds MappingN/name_id.rpt under TempFormatFolder, e.g. mapping 2, name "Pay Out",
            // id 7 gives Mapping2/Pay Out_7.rpt.
            string path = Path.Combine(TempFormatFolder, PackageHelper.Mapping + mappingID, name + "_" + id + ".rpt");
            StreamHelper.SaveToFile(StreamHelper.ReadBytes(bytes), path);
        }
        public void SaveXSD(string xss, String mappingID, String name, String id) {
            name = GetValidFileName(name);
            string path = Path.Combine(TempFormatFolder, PackageHelper.Mapping + mappingID, name + "_" + id + ".xsd");
            StreamHelper.SaveToFile(StreamHelper.ReadString(xss), path);
        }

        public string GetFilePathForRPT(String mappingID, String name, String id) {            
            // Ends with a separator so the manifest's file attribute can be appended by plain
            // concatenation.
            String strRptPath = Path.Combine(TempFormatFolder, PackageHelper.Mapping + mappingID) + Path.DirectorySeparatorChar;

            //从Manifest文件下读取
            XmlDocument xmlF = new XmlDocument();
            // A null resolver stops the manifest load from fetching external entities or DTDs.
            xmlF.XmlResolver = null;
            xmlF.Load(FormatManifestPath);


            // Finds a Tree with the given id anywhere under the Mapping with the given id, e.g.
            // //Mapping[@id='2']//Tree[@id='7'].
            string strPath = "//" + PackageHelper.Mapping + "[@id='" + mappingID + "']" +
            "//" + PackageHelper.Tree + "[@id='" + id + "']";
            XmlNode xmlNode = xmlF.SelectSingleNode(strPath);
            if (xmlNode != null) {
                XmlAttribute pAttrF = xmlNode.Attributes["file"];
                // The manifest path is used only if the file exists and, once any .. segments are
                // resolved, stays inside the mapping folder; otherwise the name_id.rpt pattern
                // below is returned without checking that it exists.
                if (File.Exists(strRptPath + pAttrF.Value) && IsInsideFolder(strRptPath, strRptPath + pAttrF.Value)) {
                    return (strRptPath + pAttrF.Value);
                }
            }
            //兼容老版本---------------------------------------------
            name = GetValidFileName(name);
            return (strRptPath + name + "_" + id + ".rpt");
        }
        /// <summary>
        /// Same manifest lookup and folder check as GetFilePathForRPT, falling back to name_id.xsd.
        /// </summary>
        public string GetFilePathForXSD(String mappingID, String name, String id) {
            String strXsdPath = Path.Combine(TempFormatFolder, PackageHelper.Mapping + mappingID) + Path.DirectorySeparatorChar;

            //从Manifest文件下读取
            XmlDocument xmlF = new XmlDocument();
            xmlF.XmlResolver = null;
            xmlF.Load(FormatManifestPath);

            string strPath = "//" + PackageHelper.Mapping + "[@id='" + mappingID + "']" +
            "//" + PackageHelper.Tree + "[@id='" + id + "']";
            XmlNode xmlNode = xmlF.SelectSingleNode(strPath);
            if (xmlNode != null) {
                XmlAttribute pAttrF = xmlNode.Attributes["file"];
                if (File.Exists(strXsdPath + pAttrF.Value) && IsInsideFolder(strXsdPath, strXsdPath + pAttrF.Value)) {
                    return (strXsdPath + pAttrF.Value);
                }
            }
            //兼容老版本---------------------------------------------
            name = GetValidFileName(name);

            return (strXsdPath + name + "_" + id + ".xsd");

        }

        /// <summary>
        /// Compares full paths case-insensitively; the added trailing separator stops a sibling
        /// such as Mapping10 from matching the folder Mapping1.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path) {
            string fullFolder = Path.GetFullPath(folder);
            if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                fullFolder += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }
    }
   
}
