using System.Collections.Generic;
using System.Text;
using SAPbouiCOM;
using UDOFormManagement.CommonUtility;

namespace UDOFormManagement.FormUtility
{
    /// <summary>
    /// A form's own context menu: its items are written into the form's XML as FormMenu, enabled by
    /// where the user right-clicks, and run when their menu event comes.
    /// </summary>
    internal class UDOFormMenu
    {
        private UDOFormProxyBase m_Form;
        private List<UDOFormMenuItem> m_Items;
        private string m_MenuXml;

        internal UDOFormMenu(UDOFormProxyBase form)
        {
            m_Form = form;
            m_Items = new List<UDOFormMenuItem>();
            m_MenuXml = "";
        }

        internal Menus RawMenus
        {
            get { return m_Form.m_app.Menus; }
        }

        internal IUDOLogger UsedLogger
        {
            get { return m_Form.UsedLogger; }
        }

        internal void AddItem(UDOFormMenuItem item)
        {
            m_Items.Add(item);
        }

        internal void BuildFormMenuItems()
        {
            StringBuilder formMenuStr = new StringBuilder();
            foreach (UDOFormMenuItem item in m_Items)
            {
                item.Build(ref formMenuStr);
            }
            m_MenuXml = formMenuStr.ToString();
        }

        internal void UpdateStatus(int hitTest)
        {
            foreach (UDOFormMenuItem item in m_Items)
            {
                item.UpdateStatus(hitTest);
            }
        }

        /// <summary>
        /// Runs the item the menu event is for; an event for another menu goes on.
        /// </summary>
        internal bool DoMenuAction(ref MenuEvent pVal)
        {
            foreach (UDOFormMenuItem item in m_Items)
            {
                if (item.UID == pVal.MenuUID)
                {
                    return item.InvokeFormAction(m_Form, ref pVal);
                }
            }
            return true;
        }

        public override string ToString()
        {
            return m_MenuXml;
        }
    }
}
