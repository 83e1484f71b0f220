/*
 * Exposes a COM-visible add-in connector whose Connect and Disconnect calls start and stop the
 * shared UDOFormManager instance, passing the connection string through on start.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using UDOFormManagement.FormUtility;
using UDOFormManagement.CommonUtility;

namespace UDOFormManagement
{
    [Guid("174671FA-0944-4c68-A159-28EE0051ABE0")]               //GUID
    [ProgId("UDOFormManagement.B1UDOConnector")]               //ProgID   
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class B1UDOConnector:IB1AddInConnector
    {
        #region IB1AddInConnector Members
        [SecurityPermissionAttribute(SecurityAction.Demand, ControlAppDomain = true)]
        public long Connect(string connectionString)
        {
            UDOFormManager.Instance.Start(connectionString);
            // The result does not reflect what Start did: 0 is returned whenever Start returns,
            // and an exception from Start propagates to the COM caller.
            return 0;
        }
        [SecurityPermissionAttribute(SecurityAction.Demand, ControlAppDomain = true)]
        public long Disconnect()
        {

            UDOFormManager.Instance.Stop();
            return 0;
        }
        #endregion

    }
}
