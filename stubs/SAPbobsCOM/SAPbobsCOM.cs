// Stand-in for the ERP's data interface (SAPbobsCOM), which can't be had here: only the members this
// program calls. A company database is kept in memory by Store: users with their permissions, report
// layouts, blobs and the rows of the tables OUSR and RDOC. Recordset.DoQuery understands the two
// statement forms the callers send: SELECT col FROM table WHERE col = [N]'v' and
// UPDATE table SET col = v, ... WHERE (col = 'v').
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SAPbobsCOM
{
    public enum BoObjectTypes { BoRecordset = 300, oUsers = 12, BoBridge = 305 }
    public enum BoYesNoEnum { tNO, tYES }
    public enum BoSuppLangs { ln_Hebrew = 1, ln_Spanish_Ar = 2, ln_English = 3, ln_Polish = 5, ln_German = 9 }
    public enum BoDataServerTypes { dst_MSSQL = 1, dst_DB_2 = 2, dst_SYBASE = 3, dst_MSSQL2005 = 4, dst_MAXDB = 5, dst_MSSQL2008 = 6, dst_HANADB = 9 }
    public enum BoWfTransOpt { wf_RollBack, wf_Commit }
    public enum ServiceTypes { ReportLayoutsService }
    public enum ReportLayoutsServiceDataInterfaces { rldiReportLayout, rldiReportLayoutParams }
    public enum CompanyServiceDataInterfaces { csdiBlob, csdiBlobParams }
    public enum ReportLayoutCategoryEnum { rlcPLD, rlcCrystalReport }

    /// <summary>The in-memory company database behind every Company of this process.</summary>
    public static class Store
    {
        public class User
        {
            public int InternalKey;
            public string Code;
            public string Password;
            public bool Superuser;
            public Dictionary<string, int> Permissions = new Dictionary<string, int>();
        }

        public static readonly List<User> Users = new List<User>();
        public static readonly Dictionary<string, ReportLayout> Layouts = new Dictionary<string, ReportLayout>();
        public static readonly Dictionary<string, string> Blobs = new Dictionary<string, string>();
        public static readonly Dictionary<string, List<Dictionary<string, object>>> Tables = new Dictionary<string, List<Dictionary<string, object>>>(StringComparer.OrdinalIgnoreCase);

        public static User AddUser(string code, string password, bool superuser)
        {
            User u = new User { InternalKey = Users.Count + 1, Code = code, Password = password, Superuser = superuser };
            Users.Add(u);
            Rows("OUSR").Add(new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { "INTERNAL_K", u.InternalKey }, { "USER_CODE", code } });
            return u;
        }

        public static List<Dictionary<string, object>> Rows(string table)
        {
            List<Dictionary<string, object>> rows;
            if (!Tables.TryGetValue(table, out rows)) Tables[table] = rows = new List<Dictionary<string, object>>();
            return rows;
        }

        public static void Clear()
        {
            Users.Clear(); Layouts.Clear(); Blobs.Clear(); Tables.Clear();
        }

        /// <summary>The layouts, blobs and rows as they were when a transaction started.</summary>
        internal class Snapshot
        {
            private readonly Dictionary<string, ReportLayout> m_layouts = new Dictionary<string, ReportLayout>(Layouts);
            private readonly Dictionary<string, string> m_blobs = new Dictionary<string, string>(Blobs);
            private readonly Dictionary<string, List<Dictionary<string, object>>> m_tables = new Dictionary<string, List<Dictionary<string, object>>>();

            internal Snapshot()
            {
                foreach (var table in Tables)
                    m_tables[table.Key] = table.Value.ConvertAll(row => new Dictionary<string, object>(row, StringComparer.OrdinalIgnoreCase));
            }

            internal void Restore()
            {
                Layouts.Clear(); Blobs.Clear(); Tables.Clear();
                foreach (var layout in m_layouts) Layouts.Add(layout.Key, layout.Value);
                foreach (var blob in m_blobs) Blobs.Add(blob.Key, blob.Value);
                foreach (var table in m_tables) Tables.Add(table.Key, table.Value);
            }
        }
    }

    public interface Company
    {
        string LicenseServer { get; set; }
        BoDataServerTypes DbServerType { get; set; }
        string Server { get; set; }
        string CompanyDB { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        BoSuppLangs language { get; set; }
        bool Connected { get; }
        bool InTransaction { get; }
        int Connect();
        void Disconnect();
        object GetBusinessObject(BoObjectTypes type);
        CompanyService GetCompanyService();
        void StartTransaction();
        void EndTransaction(BoWfTransOpt option);
        void GetLastError(out int errCode, out string errMsg);
        string GetContextCookie();
        int SetSboLoginContext(string context);
    }

    public class CompanyClass : Company
    {
        private int m_errCode;
        private string m_errMsg = "";
        private Store.Snapshot m_start;

        public string LicenseServer { get; set; }
        public BoDataServerTypes DbServerType { get; set; }
        public string Server { get; set; }
        public string CompanyDB { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public BoSuppLangs language { get; set; } = BoSuppLangs.ln_English;
        public bool Connected { get; private set; }
        public bool InTransaction { get { return m_start != null; } }

        /// <summary>0 when the user and password match a user of the store; else -4008 with its message.</summary>
        public int Connect()
        {
            // Only the user name and password are checked; server, database, license server and
            // server type are ignored, unlike the DI API, which connects to the named database.
            Store.User u = Store.Users.Find(x => x.Code == UserName);
            if (u == null || u.Password != Password)
            {
                m_errCode = -4008;
                m_errMsg = "Wrong user name or password";
                return m_errCode;
            }
            Connected = true;
            return 0;
        }

        public void Disconnect() { Connected = false; }

        public object GetBusinessObject(BoObjectTypes type)
        {
            RequireConnection();
            switch (type)
            {
                // Only these three object types can be made; any other throws
                // NotSupportedException, while the DI API supports many more.
                case BoObjectTypes.BoRecordset: return new Recordset();
                case BoObjectTypes.oUsers: return new Users();
                case BoObjectTypes.BoBridge: return new SBObob();
            }
            throw new NotSupportedException(type.ToString());
        }

        public CompanyService GetCompanyService()
        {
            RequireConnection();
            return new CompanyService();
        }

        private void RequireConnection()
        {
            if (!Connected) throw new COMExceptionLike("(-1101) Not connected to a company");
        }

        public void StartTransaction()
        {
            if (InTransaction) throw new InvalidOperationException("Company is already in a transaction");
            m_start = new Store.Snapshot();
        }

        /// <summary>A rollback puts back the layouts, blobs and rows as they were at the start.</summary>
        public void EndTransaction(BoWfTransOpt option)
        {
            if (option == BoWfTransOpt.wf_RollBack) m_start.Restore();
            m_start = null;
        }

        public void GetLastError(out int errCode, out string errMsg)
        {
            errCode = m_errCode;
            errMsg = m_errMsg;
        }

        /// <summary>
        /// The cookie is a new random GUID on each call and is not tied to the context later passed
        /// to SetSboLoginContext, which here takes the user and password as plain text.
        /// </summary>
        public string GetContextCookie() { return Guid.NewGuid().ToString("N"); }

        /// <summary>The context is "user;password" as the client hands it over.</summary>
        public int SetSboLoginContext(string context)
        {
            string[] parts = (context ?? "").Split(';');
            if (parts.Length != 2) return -1;
            UserName = parts[0];
            Password = parts[1];
            return 0;
        }
    }

    public class Field
    {
        public object Value { get; internal set; }
    }

    public class Fields
    {
        internal readonly List<Field> List = new List<Field>();
        /// <summary>
        /// Only a numeric index works; the DI API also takes a column name, which makes
        /// Convert.ToInt32 throw FormatException here.
        /// </summary>
        public Field Item(object index) { return List[Convert.ToInt32(index)]; }
    }

    public class Recordset
    {
        private List<object[]> m_rows = new List<object[]>();
        private int m_pos;

        public int RecordCount { get { return m_rows.Count; } }
        public Fields Fields { get; private set; } = new Fields();

        public void MoveFirst()
        {
            m_pos = 0;
            Load();
        }

        internal void SetRows(List<object[]> rows)
        {
            m_rows = rows;
            MoveFirst();
        }

        private void Load()
        {
            Fields = new Fields();
            if (m_pos < m_rows.Count)
                foreach (object v in m_rows[m_pos]) Fields.List.Add(new Field { Value = v });
        }

        public void DoQuery(string query)
        {
            Match m = Regex.Match(query, @"^\s*select\s+(\w+)\s+from\s+(\w+)\s+where\s+(\w+)\s*=\s*N?'((?:[^']|'')*)'\s*$", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                string value = m.Groups[4].Value.Replace("''", "'");
                List<object[]> rows = new List<object[]>();
                foreach (var row in Store.Rows(m.Groups[2].Value))
                    if (Equals(Convert.ToString(row[m.Groups[3].Value]), value)) rows.Add(new[] { row[m.Groups[1].Value] });
                SetRows(rows);
                return;
            }
            m = Regex.Match(query, @"^\s*update\s+(\w+)\s+set\s+(.+?)\s+where\s+\(\s*(\w+)\s*=\s*'((?:[^']|'')*)'\s*\)\s*$", RegexOptions.IgnoreCase);
            if (!m.Success) throw new NotSupportedException("The stand-in does not run: " + query);
            string key = m.Groups[4].Value.Replace("''", "'");
            foreach (var row in Store.Rows(m.Groups[1].Value))
            {
                if (Convert.ToString(row[m.Groups[3].Value]) != key) continue;
                // A value is a quoted string or text up to the next comma outside parentheses, so a
                // function call such as CONVERT(varchar(12), GETDATE(), 112) is kept whole.
                foreach (Match set in Regex.Matches(m.Groups[2].Value, @"(\w+)\s*=\s*('(?:[^']|'')*'|(?:[^,()']|\((?>[^()]|\((?<d>)|\)(?<-d>))*(?(d)(?!))\))+?)\s*(?:,|$)"))
                    row[set.Groups[1].Value] = set.Groups[2].Value.Trim().Trim('\'');
            }
            SetRows(new List<object[]>());
        }
    }

    public class Users
    {
        public string UserCode { get; private set; }
        public BoYesNoEnum Superuser { get; private set; }

        public bool GetByKey(int internalKey)
        {
            Store.User u = Store.Users.Find(x => x.InternalKey == internalKey);
            if (u == null) return false;
            UserCode = u.Code;
            Superuser = u.Superuser ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
            return true;
        }
    }

    public class SBObob
    {
        /// <summary>One row holding the user's level for the permission (0 when none is set).</summary>
        public Recordset GetSystemPermission(string userCode, string permissionId)
        {
            Store.User u = Store.Users.Find(x => x.Code == userCode);
            if (u == null) return null;
            int level;
            u.Permissions.TryGetValue(permissionId, out level);
            Recordset rs = new Recordset();
            rs.SetRows(new List<object[]> { new object[] { level } });
            return rs;
        }
    }

    public class CompanyService
    {
        internal CompanyService() { }

        public dynamic GetDataInterface(CompanyServiceDataInterfaces type)
        {
            if (type == CompanyServiceDataInterfaces.csdiBlob) return new Blob();
            return new BlobParams();
        }

        public object GetBusinessService(ServiceTypes type) { return new ReportLayoutsService(); }

        /// <summary>Stores the content under "table.field:name=value,...".</summary>
        public void SetBlob(BlobParams parameters, Blob blob)
        {
            Store.Blobs[parameters.Key] = blob.Content;
        }
    }

    public class Blob
    {
        public string Content { get; set; }
    }

    public class BlobParams
    {
        public BlobParams() { BlobTableKeySegments = new BlobTableKeySegments(); }
        public string Table { get; set; }
        public string Field { get; set; }
        public BlobTableKeySegments BlobTableKeySegments { get; private set; }

        internal string Key
        {
            get
            {
                List<string> keys = BlobTableKeySegments.List.ConvertAll(k => k.Name + "=" + k.Value);
                return Table + "." + Field + ":" + string.Join(",", keys);
            }
        }
    }

    public class BlobTableKeySegments
    {
        internal readonly List<BlobTableKeySegment> List = new List<BlobTableKeySegment>();
        public BlobTableKeySegment Add()
        {
            BlobTableKeySegment k = new BlobTableKeySegment();
            List.Add(k);
            return k;
        }
    }

    public class BlobTableKeySegment
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class ReportLayout
    {
        public string Author { get; set; }
        public ReportLayoutCategoryEnum Category { get; set; }
        public string Name { get; set; }
        public string TypeCode { get; set; }
        public string LayoutCode { get; internal set; }
    }

    public class ReportLayoutParams
    {
        public string LayoutCode { get; set; }
    }

    public class ReportLayoutsService
    {
        internal ReportLayoutsService() { }

        public object GetDataInterface(ReportLayoutsServiceDataInterfaces type)
        {
            return type == ReportLayoutsServiceDataInterfaces.rldiReportLayout ? (object)new ReportLayout() : new ReportLayoutParams();
        }

        public ReportLayout GetReportLayout(ReportLayoutParams parameters)
        {
            ReportLayout layout;
            if (parameters.LayoutCode == null || !Store.Layouts.TryGetValue(parameters.LayoutCode, out layout))
                throw new COMExceptionLike("(-2028) No matching records found");
            return layout;
        }

        /// <summary>Gives the layout the next code of its type, e.g. RCRI0001, and adds its RDOC row.</summary>
        public ReportLayoutParams AddReportLayout(ReportLayout layout)
        {
            int n = 1;
            string code;
            while (Store.Layouts.ContainsKey(code = layout.TypeCode + n.ToString("0000"))) n++;
            layout.LayoutCode = code;
            Store.Layouts[code] = layout;
            Store.Rows("RDOC").Add(new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { "DocCode", code }, { "DocName", layout.Name }, { "Author", layout.Author } });
            return new ReportLayoutParams { LayoutCode = code };
        }
    }

    /// <summary>The error the data interface raises, with its code in the message.</summary>
    public class COMExceptionLike : System.Runtime.InteropServices.COMException
    {
        public COMExceptionLike(string message) : base(message) { }
    }
}
