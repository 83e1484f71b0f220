using System;
using SAPbouiCOM;
using UDOFormManagement.FormUtility;

namespace UDOFormManagement.CommonUtility
{
    /// <summary>
    /// Connects to the running client through its UI interface and switches the UI texts to the
    /// client's language.
    /// </summary>
    class B1Connection
    {
        private IUDOLogger m_Logger;
        private Application m_app;

        internal IUDOLogger Logger
        {
            get { return m_Logger; }
            set { m_Logger = value; }
        }

        internal Application B1Application
        {
            get { return m_app; }
        }

        /// <summary>
        /// A failure is logged and reported as false.
        /// </summary>
        internal bool Connect(string connectionString)
        {
            try
            {
                SboGuiApi guiApi = new SboGuiApiClass();
                guiApi.Connect(connectionString);
                m_app = guiApi.GetApplication(-1);
                UDOLanguageHolder.ChangeLanguage(m_app.Language);
                return true;
            }
            catch (Exception exc)
            {
                m_app = null;
                if (m_Logger != null)
                {
                    m_Logger.TraceError(UDOResourceManager.FailToConnect, exc.ToString());
                }
                return false;
            }
        }
    }
}
