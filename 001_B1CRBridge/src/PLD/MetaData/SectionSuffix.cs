using System;

namespace B1CRBridge.PLD.MetaData
{
    /// <summary>
    /// Section codes of the print layout. Containers: 1 page header (PH), 2 start of report (RH),
    /// 3 repetitive area header (RAH&lt;n&gt;), 4 repetitive area (RAD&lt;n&gt;), 5 repetitive area
    /// footer (RAF&lt;n&gt;), 6 end of report (RF), 7 page footer (PF); n is the repeat area index.
    /// </summary>
    public static class SectionSuffix
    {
        public const string PH = "PH";
        public const string RH = "RH";
        public const string RF = "RF";
        public const string PF = "PF";
        private const string RAH = "RAH";
        private const string RAD = "RAD";
        private const string RAF = "RAF";

        private static readonly string[] Codes = { null, PH, RH, RAH, RAD, RAF, RF, PF };

        /// <summary>
        /// The code of a container and its repeat area index, e.g. (4, 0) gives "RAD0"; null for a
        /// container that has none.
        /// </summary>
        public static string GetSectionCode(int container, int idx)
        {
            if (container < 1 || container >= Codes.Length)
            {
                return null;
            }
            return (container >= 3 && container <= 5) ? Codes[container] + idx : Codes[container];
        }

        /// <summary>
        /// The container of a section code, 0 when the code is not one.
        /// </summary>
        public static int ToPLDContainer(string section)
        {
            for (int container = 1; container < Codes.Length; container++)
            {
                string code = Codes[container];
                if (section == code || (container >= 3 && container <= 5 && section.StartsWith(code) && IsIndex(section.Substring(code.Length))))
                {
                    return container;
                }
            }
            return 0;
        }

        /// <summary>
        /// The repeat area index of a section code, e.g. "RAD2" gives 2; 0 for the other sections.
        /// </summary>
        public static int GetRepeatAreaIndex(string section)
        {
            int container = ToPLDContainer(section);
            return (container >= 3 && container <= 5) ? int.Parse(section.Substring(3)) : 0;
        }

        private static bool IsIndex(string s)
        {
            int i;
            return s.Length > 0 && int.TryParse(s, out i) && i >= 0;
        }
    }

    /// <summary>
    /// Names of the layout's data tables: "PLD_" + name, with "_" + section code for a table of one
    /// section; the items table is "PLD__ITEMS".
    /// </summary>
    public static class DataSource
    {
        private const string Prefix = "PLD_";

        public static string BuildTableName(string name, string section)
        {
            return Prefix + name + (section == null ? "" : "_" + section);
        }

        /// <summary>
        /// The section code at the end of a table alias, or null when it ends in none.
        /// </summary>
        public static string GetSectionCode(string alias)
        {
            int pos = alias.LastIndexOf('_');
            if (pos < 0)
            {
                return null;
            }
            string code = alias.Substring(pos + 1);
            return SectionSuffix.ToPLDContainer(code) == 0 ? null : code;
        }
    }
}
