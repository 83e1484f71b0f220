/*
 * Turns a report's tab-separated export into an XML file. It flattens the text into one value per
 * line in a temp file, builds the report's layout tree, and lets the tree write XML, pulling
 * values through ValueList in blocks of up to VALUENUM lines. ExportToXML must run first, because
 * it resets the list and opens the reader that ValueList reads from.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;

namespace BELLERIA.Data.Adapter
{
    public class RPTExportHelper
    {
        private const int VALUENUM = 100;
        private StreamReader _reader = null;
        private XmlTextWriter _writer = null;
        List<string> _valueList = new List<string>();
        private string _xmlFile = string.Empty;
        
        public RPTExportHelper()
        {
        }

        /// <summary>
        /// Returns the path of the written XML file, or an empty string when the input text file
        /// does not exist.
        /// </summary>
        public string ExportToXML(string rptFileName, string inputTextFile) {
            _valueList.Clear();
            ParseTextFile(inputTextFile);
            if (_reader == null) {
                return string.Empty;
            }

            CrystalReport2008.Report r = RPTAdapter.GetRPTTree(rptFileName);
            // The file is named after the report, so a second export of a report with the same
            // name overwrites the first in the temp folder.
            _xmlFile = Path.Combine(GetTempFolder(), Path.GetFileNameWithoutExtension(rptFileName) + ".xml");
            r.XMLFilePath = _xmlFile;

            _writer = new XmlTextWriter(_xmlFile, Encoding.UTF8);
            _writer.Formatting = Formatting.Indented;
            _writer.WriteStartDocument();

            // The helper passes itself in, so the tree can read data through ValueList while it
            // writes.
            r.WriteXML(_writer, this);
            _writer.WriteEndDocument();
            _writer.Flush();
            _writer.Close();
            return _xmlFile;
        }

        /// <summary>
        /// Fills the list on first access after a reset with up to 100 lines from the flattened
        /// file, and then returns the same list until ExportToXML clears it. With no reader it
        /// returns the list as it is, which is empty after a reset.
        /// </summary>
        public List<string> ValueList {
            get {
                if (_reader == null) {
                    return _valueList;
                }

                if (_valueList.Count == 0) {
                    for (int i = 0; !_reader.EndOfStream && i < VALUENUM; i++) {
                        _valueList.Add(_reader.ReadLine());
                    }
                }
                return _valueList;
            }
        }

        private string GetTempFolder() {
            string strTempPath = Path.GetTempPath();
            return strTempPath;
        }

        /// <summary>
        /// Writes each tab-separated item of every non-empty line on its own line in a new temp
        /// file, trimmed and with one surrounding pair of double quotes removed. For example the
        /// line "Smith"&lt;tab&gt; 42 becomes two lines, Smith and 42. Any earlier reader is closed
        /// before the new file is opened for reading.
        /// </summary>
        private void ParseTextFile(string inputTextFile) {
            if (!File.Exists(inputTextFile)) {
                _reader = null;
                return;
            }
            String newTxtFileName = Path.Combine(GetTempFolder(), System.Guid.NewGuid().ToString() + ".txt");
            using (FileStream fs = File.Open(inputTextFile, FileMode.Open)) {
                StreamReader reader = new StreamReader(fs);
                StreamWriter writer = new StreamWriter(newTxtFileName);
                string line = string.Empty;
                while ((line = reader.ReadLine()) != null) {
                    if (!string.IsNullOrEmpty(line)) {
                        string[] items = line.Split('\t');
                        foreach (string i in items) {
                            string value = i.Trim();
                            int valLen = value.Length;
                            // The length check keeps a lone quote character from matching as both
                            // its start and its end.
                            if (valLen >= 2 && value.StartsWith("\"") && value.EndsWith("\"")) {
                                value = value.Substring(1, valLen - 2);
                            }
                            writer.WriteLine(value.Trim());
                        }
                    }
                }
                writer.Flush();
                writer.Close();
                reader.Close();
            }
            if (_reader != null) {
                _reader.Close();
            }
            _reader = new StreamReader(newTxtFileName);
        }
    }
}
