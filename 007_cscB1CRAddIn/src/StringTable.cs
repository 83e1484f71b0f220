using System.Globalization;
using System.Resources;

namespace cscB1CRAddIn
{
    /// <summary>
    /// The add-in's messages, by number, from its string resource (StringTable.resx).
    /// </summary>
    internal class StringTable
    {
        private static readonly StringTable s_instance = new StringTable();
        private readonly ResourceManager m_resources = new ResourceManager("cscB1CRAddIn.StringTable", typeof(StringTable).Assembly);

        public static StringTable GetInstance()
        {
            return s_instance;
        }

        public static string SAPBusinessOne { get { return s_instance.m_resources.GetString("SAPBusinessOne"); } }
        public static string CrystalReports { get { return s_instance.m_resources.GetString("CrystalReports"); } }

        public string LoadString(int id)
        {
            return m_resources.GetString("S" + id);
        }

        /// <summary>
        /// The ERP's number of the user interface language: German 9, Polish 5, Hebrew 1, else English 3.
        /// </summary>
        public int CurrentLanguage
        {
            get
            {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "de": return 9;
                    case "pl": return 5;
                    case "he": return 1;
                    default: return 3;
                }
            }
        }
    }
}
