/*
 * Master-data variant of the form proxy that uses the browse-by field for focus and lookups.
 * OnSetAddOrFindFocus caches that field's EditText on the first call and activates it in every
 * mode. OnQueryData switches to find mode, writes the key into the field and clicks the OK item to
 * run the search. A form without the field only gets an error logged.
 */
using System;
using UDOFormManagement.FormUtility;
using UDOFormManagement.TranslationResource;
using SAPbouiCOM;
using UDOFormManagement.UDOActionEvent;


namespace UDOFormManagement.FormUtility
{
    /// <summary>
    /// This UDO Form is used to implement the Master Data procedure
    /// </summary>
    public class UDOMasterDataForm :UDOFormProxy
    {
        #region
        public UDOMasterDataForm()
        {
        }
        #endregion
        #region
        /// <summary>
        /// Set the focus to the browse-by field
        /// </summary>
        internal override void OnSetAddOrFindFocus()
        {
            try
            {
                // Looked up once; a missing item leaves the cache null and no focus is set.
                if (m_defaultFocus == null)
                {
                    UiApiItemProxy item = null;
                    item = GetChildItem(UDOResourceManager.BrowerByUID);
                    if (item != null)
                    {
                        m_defaultFocus = item.ItemSpecific as EditText;
                    }
                }
                if (m_defaultFocus != null)
                {
                    m_defaultFocus.Active = true;
                }
            }
            catch (Exception ex)
            {
                UsedLogger.TraceError(UDOResourceManager.FailToSetFocusInMasterData, ex.ToString());
            }
        }

        /// <summary>
        /// Query form data
        /// </summary>
        internal override void OnQueryData(string queryKey)
        {
            if (ContainsItem(UDOResourceManager.BrowerByUID))
            {
                // Cached on the first query and reused afterwards.
                if (m_queryItem == null)
                {
                    UiApiItemProxy item = null;
                    item = GetChildItem(UDOResourceManager.BrowerByUID);
                    m_queryItem = item.ItemSpecific as EditText;
                }
                FormImp.Mode = BoFormMode.fm_FIND_MODE;
                m_queryItem.String = queryKey;
                // Clicking OK in find mode runs the search with the key just written.
                OkButtonItem.ItemImp.Click(BoCellClickType.ct_Regular);
            }
            else
            {
                UsedLogger.TraceError(UDOFormManagement.TranslationResource.UDOTranslationInfo.ErrInMasterDataCodeMissing, "");
            }
        }
        #endregion
    }
}
