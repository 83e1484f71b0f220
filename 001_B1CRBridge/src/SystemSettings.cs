using System;
using System.Collections.Generic;

using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;
using System.IO;
using System.Runtime.InteropServices;

using System.Diagnostics;

namespace B1CRBridge
{
    [Guid("C46E0919-D8BC-487a-9517-22C592F6CB69")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId(("B1CRBridge.SystemSettings"))]
    public class SystemSettings
    {
        /// <summary>
        /// Static, so it is shared by every instance in the process. Registering the same id twice
        /// throws ArgumentException.
        /// </summary>
        static Dictionary<int, String> objectMap = new Dictionary<int, String>();

        public SystemSettings()
        {
            // does nothing
        }

        // To reduce side-effect on the performance of print command 
        // caused by JIT， do some pre-loading before print
        public void Preload()
        {
            Logger.LogPerf("Start SystemSettings:Preload()");
            TempFileManager manager = new TempFileManager();
            ReportDocument crDocument = new ReportDocument();
            try
            {
                // Loads and exports a blank report next to the executable, so the first real print
                // call does not pay the loading cost.
                String xmlFile = manager.GetPldXmlFile();
                String tempName = Path.Combine(Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), "blank.rpt");
                crDocument.Load(tempName);
                crDocument.ExportToDisk(ExportFormatType.Text, xmlFile);
                // Reading Subreports forces that part of the engine to load too.
                int count = crDocument.Subreports.Count;
            }
            catch (Exception)
            {
                // It may be access permission issue, or missing crForwarder was not
                // registered correctly. Don't bother it, let the normal path to handle
                // this issue
            }
            finally
            {
                crDocument.Close();
                manager.Close();
            }

            Logger.LogPerf("End SystemSettings:Preload()");
        }

        public void RegisterObjectId(String table, int id)
        {
            objectMap.Add(id, table);
        }


        public static Dictionary<int, String> GetObjects()
        {
            return objectMap;
        }

        private static void dump()
        {
            foreach (int key in objectMap.Keys)
            {
                String value = objectMap[key];
                Trace.TraceInformation("dump(" + key + "," + value + ")");
            }
        }
    }
}
