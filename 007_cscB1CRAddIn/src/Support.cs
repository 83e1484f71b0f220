using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace cscB1CRAddIn
{
    /// <summary>
    /// Permission levels of the ERP, as its permission query returns them.
    /// </summary>
    internal enum enumB1PermissionValue
    {
        None = 0,
        ReadOnly = 1,
        Full = 2
    }

    internal enum enumCRKind
    {
        UNKNOWN,
        FOR_SAP_HANA,
        FOR_SQL_SERVER
    }

    public class PermissionException : Exception
    {
        public PermissionException() : base(StringTable.GetInstance().LoadString(40)) { }
    }

    public class CancelException : Exception
    {
        public CancelException() : base(StringTable.GetInstance().LoadString(41)) { }
    }

    public class NotLoggedOnException : Exception
    {
        public NotLoggedOnException() : base(StringTable.GetInstance().LoadString(27)) { }
    }

    public class UnknownException : Exception
    {
        public UnknownException(string message) : base(message) { }
    }

    /// <summary>
    /// The layout a report file belongs to; code is null until the file is saved as a layout.
    /// </summary>
    internal class ReportInfo
    {
        public string code;
        public string name;
        public string type = "RCRI";
        public string guid;
    }

    /// <summary>
    /// The layouts of the open report files, by the GUID each file carries in its comments.
    /// </summary>
    internal class ReportManager
    {
        private readonly Dictionary<string, ReportInfo> m_reports = new Dictionary<string, ReportInfo>();

        public ReportInfo getReportInfo(string guid)
        {
            ReportInfo info;
            return guid != null && m_reports.TryGetValue(guid, out info) ? info : null;
        }

        public void add(string guid, ReportInfo info)
        {
            if (m_reports.ContainsKey(guid))
            {
                throw new InvalidOperationException("Token already exists in the map");
            }
            m_reports.Add(guid, info);
        }

        public void clear()
        {
            m_reports.Clear();
        }
    }

    /// <summary>
    /// The company the translator works with, and the store of a layout's language versions.
    /// </summary>
    internal class CompanyUtilImpl
    {
        public static readonly CompanyUtilImpl Instance = new CompanyUtilImpl();
        private SAPbobsCOM.Company m_company;

        public void SetCompany(SAPbobsCOM.Company company)
        {
            m_company = company;
        }

        /// <summary>
        /// Stores the report file as the layout's template in one language.
        /// </summary>
        public void UpdateLangReport(string reportCode, string language, string reportFile, bool isDefault, string remarks)
        {
            SAPbobsCOM.CompanyService service = m_company.GetCompanyService();
            SAPbobsCOM.BlobParams blobParams = service.GetDataInterface(SAPbobsCOM.CompanyServiceDataInterfaces.csdiBlobParams);
            blobParams.Table = "RDOC";
            blobParams.Field = "Template";
            SAPbobsCOM.BlobTableKeySegment code = blobParams.BlobTableKeySegments.Add();
            code.Name = "DocCode";
            code.Value = reportCode;
            SAPbobsCOM.BlobTableKeySegment lang = blobParams.BlobTableKeySegments.Add();
            lang.Name = "Language";
            lang.Value = language;
            SAPbobsCOM.Blob blob = service.GetDataInterface(SAPbobsCOM.CompanyServiceDataInterfaces.csdiBlob);
            blob.Content = Convert.ToBase64String(File.ReadAllBytes(reportFile));
            service.SetBlob(blobParams, blob);
        }
    }

    /// <summary>
    /// The password the client hands over in the environment is AES-encrypted (base64 of IV and
    /// cipher text) with a key made from the license server, the database and the user.
    /// </summary>
    internal static class Utilities
    {
        public static string MakeKey(string licenseServer, string companyDB, string userName)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(licenseServer + "\n" + companyDB + "\n" + userName)));
            }
        }

        public static string Decrypt(string value, string key)
        {
            byte[] data = Convert.FromBase64String(value);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Convert.FromBase64String(key);
                byte[] iv = new byte[16];
                Array.Copy(data, iv, 16);
                aes.IV = iv;
                using (ICryptoTransform t = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(t.TransformFinalBlock(data, 16, data.Length - 16));
                }
            }
        }
    }
}
