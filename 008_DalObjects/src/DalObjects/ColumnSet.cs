/*
 * Declares two COM-visible enumerations: ColType, the column types ValueList uses when converting
 * and formatting values, and ColumnSet, numbered column-selection levels.
 */
using System;
using System.Runtime.InteropServices;

namespace DalObjects
{
    /// <summary>
    /// class containing enumeration ColTypes
    /// </summary>
    [Guid("56763A29-A299-496c-8D53-7020A1F4623E")]
    [ComVisible(true)]
    public enum ColType
    {
        ctUnknown = 0,
        ctInteger = 1,
        ctFloat = 2,
        ctString = 3,
        ctBinary = 4,
        ctDate = 5,
        /// <summary>
        /// Alias of ctString: both are 3, so they cannot be separate switch cases.
        /// </summary>
        ctChar = ctString
    }

    /// <summary>
    /// Util class containing enumeration ColumnSet
    /// </summary>
    [Guid("C6FD5C7B-E0EA-474f-93B0-60CA4601B582")]
    [ComVisible(true)]
    public enum ColumnSet
    {
        csIdOnly = 0,
        csId = csIdOnly,
        csIdCode = 1,
        csIdCodeDescr = 2,
        csAllMandatory = 3,
        csAll = 4
    }
}
