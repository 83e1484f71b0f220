using UDOFormManagement.UDOExtensionPackage;

namespace UDOFormManagement.FormUtility
{
    partial class UDOFormCollection
    {
        /// <summary>
        /// The object's extension package, or null; its forms are initialised with it.
        /// </summary>
        private UDOPackage m_Package;

        internal UDOPackage Package
        {
            get { return m_Package; }
            set { m_Package = value; }
        }

        private void OnHookEvent()
        {
            m_app.ItemEvent += m_app_ItemEvent;
            m_app.RightClickEvent += m_app_RightClickEvent;
            m_app.MenuEvent += m_app_MenuEvent;
            m_app.FormDataEvent += m_app_FormDataEvent;
        }

        /// <summary>
        /// Drops the client too, so the next form opened connects again.
        /// </summary>
        private void UnHookEvent()
        {
            if (m_app != null)
            {
                m_app.ItemEvent -= m_app_ItemEvent;
                m_app.RightClickEvent -= m_app_RightClickEvent;
                m_app.MenuEvent -= m_app_MenuEvent;
                m_app.FormDataEvent -= m_app_FormDataEvent;
                m_app = null;
            }
        }
    }
}
