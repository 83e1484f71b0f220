/*
 * Models entries of a form's context menu. Each item renders itself as a menu XML element and
 * reacts to menu events for the form it is given. It also enables or disables its live menu entry
 * from a two-slot status table indexed by form status. The add-line and delete-line items act only
 * after the platform has handled the event.
 */
using System;
using System.Text;
using SAPbouiCOM;
using UDOFormManagement.CommonUtility;

namespace UDOFormManagement.FormUtility
{
    abstract class UDOFormMenuItem
    {
        string m_UID;
        string m_DisplayName;
        /// <summary>
        /// Indexed by a UDOFormItemStatus value, where true enables the entry for that status.
        /// Subclasses fill both slots in their constructors.
        /// </summary>
        internal Boolean[] m_statusList;
        internal UDOFormMenu m_fatherMenu;

        internal UDOFormMenuItem(UDOFormMenu formMenu)
        {
            m_fatherMenu = formMenu;
            m_statusList = new Boolean[2];
        }
        /// <summary>
        /// Appends one enabled, unchecked menu element to the caller's builder, so several items
        /// can be concatenated into one menu document.
        /// </summary>
        internal void Build(ref StringBuilder formMenuStr)
        {
            formMenuStr.Append("<Menu Type=\"1\"")
                            .Append(" UniqueID=\"").Append(m_UID).Append("\"")
                            .Append(" String=\"").Append(m_DisplayName).Append("\"")
                            .Append(" Checked=\"0\" Enabled=\"1\" />");
        }
        internal string UID
        {
            get { return m_UID; }
            set { m_UID = value; }
        }
        internal string DisplayName
        {
            get { return m_DisplayName; }
            set { m_DisplayName = value; }
        }

        internal virtual Boolean InvokeFormAction(UDOFormProxyBase actionForm, ref MenuEvent pVal)
        {
            return true;
        }
        /// <summary>
        /// Finds the live entry by UID in the parent menu and applies the slot for hitTest. A
        /// missing entry, or an index other than 0 or 1, throws and is only logged.
        /// </summary>
        internal void UpdateStatus(int hitTest)
        {
            try
            {
                MenuItem realItem = m_fatherMenu.RawMenus.Item(m_UID);
                realItem.Enabled = m_statusList[hitTest];
            }
            catch (Exception ex)
            {
                m_fatherMenu.UsedLogger.TraceError(UDOResourceManager.FailToUpdateMenuItemEditableStatus,
                                                   ex.ToString());
            }
            
        }
    }

    class UDOAddLineMenuItem : UDOFormMenuItem
    {
        internal UDOAddLineMenuItem(UDOFormMenu formMenu)
            : base(formMenu)
        {
            m_statusList[(int)UDOFormItemStatus.UDOFormStatus_UDF_VIEW] = false;
            m_statusList[(int)UDOFormItemStatus.UDOFormStatus_UDF_ADD_FIND] = true;
        }

        internal override Boolean InvokeFormAction(UDOFormProxyBase actionForm, ref MenuEvent pVal)
        {
            // The line is added only when BeforeAction is false, that is after the platform has
            // processed the menu event.
            if (!pVal.BeforeAction)
            {
                actionForm.AddNewLine();
            }
            return true;
        }
    }

    class UDODeleteLineMenuItem : UDOFormMenuItem
    {
        internal UDODeleteLineMenuItem(UDOFormMenu formMenu)
            : base(formMenu)
        {
            m_statusList[(int)UDOFormItemStatus.UDOFormStatus_UDF_VIEW] = false;
            m_statusList[(int)UDOFormItemStatus.UDOFormStatus_UDF_ADD_FIND] = true;
        }

        internal override Boolean InvokeFormAction(UDOFormProxyBase actionForm, ref MenuEvent pVal)
        {
            if (!pVal.BeforeAction)
            {
                actionForm.DeleteLine();
            }
            return true;
        }
    }
}
