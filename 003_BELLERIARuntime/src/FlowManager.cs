using System;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using BELLERIA.Data.VendorDTR;
using System.Runtime.InteropServices;
using BELLERIA.Runtime.LegacyBFP;

namespace BELLERIA.Runtime {
    [Guid("A2301DF7-7621-41f9-AAEE-57CB1F8C8488")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class FlowManager : IFlowManager {
        [ComVisible(false)]
        static FormatDefinition Deserialize(XmlReader xr) {
            XmlSerializer formatSerializer = new XmlSerializer(typeof(FormatDefinition));
            FormatDefinition fd = formatSerializer.Deserialize(xr) as FormatDefinition;

            return fd;
        }

        #region IFlowManager Interface Implementation

        /// <summary>
        /// get instance from EFM file, the Format.config file is deserizlized to an instance of FlowInstance
        /// </summary>
        /// <param name="szFormatContent">zipped byte array </param>
        /// <returns>instance of FlowInstance, a deserialized from Format.config file</returns>
        /// <see cref="FlowInstance"/>
        [ComVisible(true)]
        public FlowInstance GetInstance(Byte[] szFormatContent, Boolean isBase64) {
            LoggerHelper.GetLogger().Info("Calling EFM Run-time FlowManager..");

            byte[] bytes;
            Stream s;

            if (isBase64) {
                String base64 = System.Text.Encoding.UTF8.GetString(szFormatContent);
                bytes = Convert.FromBase64String(base64);
                s = new MemoryStream(bytes);
            }
            else {
                s = new MemoryStream(szFormatContent);
            }

            // Create a new XmlReaderSettings object and turn on 
            // the auto closing feature.
            XmlReaderSettings xset = new XmlReaderSettings(); 
            xset.CloseInput = true;
            XmlReader xr = null;
            PackageHelper helper = new PackageHelper();

            try {
                // Decryption reads from a file, so the stream is written to a temp file first and
                // deleted once decrypted.
                string eftFilePath = System.IO.Path.GetTempFileName();
                StreamHelper.SaveToFile(s, eftFilePath);
                byte[] bytesPackage = TripleDESCryptoHelper.DecryptFromFile(eftFilePath);

                System.IO.File.Delete(eftFilePath);

                helper.UnZip(bytesPackage);
                // Flow.xml, extracted into this helper's own temp folder, is the definition that
                // gets parsed.
                xr = XmlReader.Create(helper.FlowFilePath);
            }
            catch (Exception ex) {
                LoggerHelper.GetLogger().Error("Error in FlowManager.GetInstance(), technical details: {0}", ex.Message);

                //EFM package is not valid, probe to decide if it is a valid BFP
                try {
                    //get xml from the stream
                    xr = LegacyBFP.BFPFlowEmulator.GetFlowInstance(s);
                    // A legacy flow has no unpacked package, so the instance gets no helper.
                    helper = null;
                }
                catch (Exception ex2) {
                    LoggerHelper.GetLogger().Error("Error in LegacyBFP.BFPFlowEmulator.GetInstance(), not a valid BFP, technical details: {0}", ex2.Message);
                    // The thrown exception wraps the package error, not the legacy one; both are
                    // logged.
                    throw new FlowRunTimeException(string.Format("error happens in Executing"), ex);
                }
            }
            finally {
                // Closed only after the legacy fallback has read it.
                if (s != null) {
                    s.Close();
                }
            }

            // The reader is disposed inside this overload.
            return GetInstance(xr, helper);
        }
        #endregion
        /// <summary>
        /// get instance from EFM file, the Format.config file is deserizlized to an instance of FlowInstance
        /// </summary>
        /// <param name="xr"></param>
        /// <returns>instance of FlowInstance, a deserialized from Format.config file</returns>
        /// <see cref="FlowInstance"/>
        [ComVisible(false)]
        public FlowInstance GetInstance(XmlReader xr, PackageHelper helper) {
            try {
                using (XmlReader inXml = xr) {
                    FormatDefinition fd = Deserialize(xr);
                    if (fd != null) {
                        FlowInstance instance = new FlowInstance(fd, helper);
                        // The instance is built, and its creation logged, before this check. A
                        // positive result means the package schema is newer than this runtime, so
                        // the package is rejected.
                        int ret = SchemaVersionManager.CompareToRuntime(fd.schema_version);
                        if (ret > 0) {
                            //schema version is higher than runtime version. cancel running..
                            throw new FlowRunTimeException(Errors.ERR_Schema_Higher_Than_Runtime);
                        }
                        return instance;
                    }
                    return null;
                }
            }
            catch (FlowRunTimeException frx) {
                LoggerHelper.GetLogger().Error("Error in FlowManager.GetInstance(), technical details: {0}", frx.Message);
                // Passed through unwrapped, keeping its Errors code.
                throw frx;
            }
            catch (Exception ex) {
                LoggerHelper.GetLogger().Error("Error in FlowManager.GetInstance(), technical details: {0}", ex.Message);
                // Any other failure, such as malformed XML, becomes ERR_Invalid_Format_File with
                // the cause kept as the inner exception.
                throw new FlowRunTimeException(Errors.ERR_Invalid_Format_File, ex);
            }
        }
    }
}
