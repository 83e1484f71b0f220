/*
 * Holds one shared static lookup from string keys to integers.
 */
using System.Collections.Generic;

namespace BELLERIA.Runtime
{
    class HANA_CONSTANTS
    {
        internal static Dictionary<string, int> SUPPORT_HANA_VERSIONS;
    }
}
