/*
 * Ranks logging levels from None (0) through Perf, Error, Warning and Info (4).
 */
using System.Security.Permissions;

namespace B1CRBridge
{
#region Log support

    enum LogLevel
    {
        None = 0,
        Perf,
        Error,
        Warning,
        Info
    };

#endregion
}
