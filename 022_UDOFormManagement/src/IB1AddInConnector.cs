using System.Runtime.InteropServices;

namespace UDOFormManagement
{
    /// <summary>
    /// What the client calls on an in-process add-in: Connect when it loads the add-in, with the
    /// connection string for its UI interface, and Disconnect when it unloads it.
    /// </summary>
    [ComVisible(true)]
    public interface IB1AddInConnector
    {
        long Connect(string connectionString);
        long Disconnect();
    }
}
