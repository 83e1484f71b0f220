/*
 * Declares the user32 GetSystemMetrics import and the SM_CYCAPTION index for the caption-bar
 * height.
 */
using System.Runtime.InteropServices;

namespace UDOFormManagement.Win32Util
{
    abstract class Win32SysAPI
    {
        [DllImport("user32")]
        internal static extern int GetSystemMetrics(int nIndex);
    }

    abstract class SystemMetricEnum
    {
        internal const int SM_CYCAPTION = 4;
    }
}
