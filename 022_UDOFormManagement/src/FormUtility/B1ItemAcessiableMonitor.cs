/*
 * Keeps one enabled flag per form mode and a list of item UIDs. ApplyStatus sets the Enabled state
 * of each listed item on the owning form to the flag for the given mode. The form base fills the
 * flags in its constructor, subclasses register items with Add, and UpdateFormItemStatus calls
 * ApplyStatus after a mode change.
 */
using System;
using System.Collections.Generic;
using UDOFormManagement.TranslationResource;
using UDOFormManagement.FormUtility;

namespace UDOFormManagement.FormUtility
{
    internal class B1ItemAcessiableMonitor : IUIStatusMonitor
    {
        #region fields
        /// <summary>
        /// Size of the flag array, so mode values used with the indexer must lie in 0 to 6.
        /// </summary>
        internal const int formModeCount = 7;
        private bool[] m_accessiblePolicy;
        private UDOFormProxyBase m_Form;
        private List<string> m_appliedItem;

        #endregion

        #region
        internal B1ItemAcessiableMonitor(UDOFormProxyBase formBase)
        {
            this.m_appliedItem = new List<string>();
            this.m_accessiblePolicy = new bool[formModeCount];
            this.m_Form = formBase;
        }

        internal void Add(string itemUID)
        {
            this.m_appliedItem.Add(itemUID);
        }

        public virtual void ApplyStatus(int formMode)
        {
            UiApiItemProxy itemProxy;
            foreach (string itemUID in m_appliedItem)
            {
                try
                {
                    itemProxy = this.m_Form.GetChildItem(itemUID);
                    if (itemProxy != null)
                    {
                        itemProxy.ItemImp.Enabled = this[formMode];
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged per item, so one failing UID does not stop the remaining
                    // items from being updated.
                    m_Form.UsedLogger.TraceError(UDOResourceManager.FailToUpdateItemEditableStatus, ex.ToString());
                }
            }
        }
        #endregion

        internal bool this[int formMode]
        {
            get
            {
                return this.m_accessiblePolicy[formMode];
            }
            set
            {
                // Modes outside 0 to 6 are ignored here, while the getter indexes the array
                // directly, so reading such a mode throws from the array access.
                if (formMode >= 0 && formMode < formModeCount)
                {
                    this.m_accessiblePolicy[formMode] = value;
                }
            }
        }
    }
}
