/*
 * Compares a document's format version string with CurrentVersion as System.Version values, giving
 * negative when older, zero when equal and positive when newer.
 */
using System;

namespace BELLERIA.Runtime
{
    class SchemaVersionManager
    {
        public static int CompareToRuntime(string formatVer) {
            // For example "2.0" against "2.51" compares major 2 to 2, then minor 0 to 51, so the
            // result is negative.
            Version vDoc = new Version(formatVer);
            Version vRT = new Version(SchemaVersions.CurrentVersion);
            return vDoc.CompareTo(vRT);
        }
    }
}
