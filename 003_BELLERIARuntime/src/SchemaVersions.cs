/*
 * Names the known schema format version strings; CurrentVersion is the one documents are compared
 * against.
 */
namespace BELLERIA.Runtime
{
    public class SchemaVersions
    {
        public static string VERSION_1_0 = "1.0";
        public static string VERSION_2_0 = "2.0";
        /// <summary>
        /// As a Version, "2.50" has minor 50, so it sorts below "2.51".
        /// </summary>
        public static string VERSION_2_5 = "2.50";
        public static string VERSION_2_51 = "2.51";
        public static string CurrentVersion = VERSION_2_51;
    }
}
