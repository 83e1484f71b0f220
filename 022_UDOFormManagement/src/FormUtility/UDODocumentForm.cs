/*
 * Document-style UDO form that tracks the next document number and the last document entry so the
 * number field can be prefilled in add mode. On a blank query key, OnInitFormData queries the
 * first data source and takes DocNum and DocEntry from its last record. OnHandleFormDataAdd then
 * advances the next number by the gap between the new entry key and the stored one.
 * OnSetAddOrFindFocus writes that number in add mode or focuses the field in find mode, and
 * OnQueryData looks a record up by typing the key in find mode and clicking the OK item.
 */
using System;
using UDOFormManagement.FormUtility;
using UDOFormManagement.TranslationResource;
using SAPbouiCOM;
using UDOFormManagement.UDOActionEvent;
using System.Xml;

namespace UDOFormManagement.FormUtility
{
    /// <summary>
    /// This UDO Form is used to implement the Document procedure
    /// </summary>
    public class UDODocumentForm:UDOFormProxy
    {
        #region
        /// <summary>
        /// Number written into the number field in add mode; it starts at 1 when no documents
        /// exist.
        /// </summary>
        private int m_nextDocNum;
        /// <summary>
        /// DocEntry of the last known document, used as the base for how far the next number moves
        /// after an add.
        /// </summary>
        private int m_currentDocEntry;

        public UDODocumentForm()
        {
            this.m_nextDocNum = 1;
            this.m_currentDocEntry = 0;
        }

        #endregion

        #region
        internal override void OnInitItem()
        {
            base.OnInitItem();
            // The system numbers documents, so the number can be typed only to find one.
            if (ContainsItem(UDOResourceManager.DocFindKeyUID))
            {
                // Registering the item lets the access monitor enable it in find mode and disable
                // it in add and OK modes, per the flags set in the base constructor.
                m_itemAccessMonitor.Add(UDOResourceManager.DocFindKeyUID);
            }
        }

        /// <summary>
        /// Set the focus to Doc number
        /// </summary>
        internal override void OnSetAddOrFindFocus()
        {
            try
            {
                // The field is looked up once and cached; if the item is missing the cache stays
                // null and nothing is set.
                if (m_defaultFocus == null)
                {
                    UiApiItemProxy item = null;
                    if (ContainsItem(UDOResourceManager.DocFindKeyUID))
                    {
                        item = GetChildItem(UDOResourceManager.DocFindKeyUID);
                    }
                    if (item != null)
                    {
                        m_defaultFocus = item.ItemSpecific as EditText;
                    }
                }

                if (m_defaultFocus != null)
                {
                    if (m_FormImp.Mode == BoFormMode.fm_FIND_MODE)
                    {
                        m_defaultFocus.Active = true;
                    }
                    else if (m_FormImp.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        // In add mode the field is filled rather than focused; in any other mode,
                        // such as OK mode, nothing happens.
                        m_defaultFocus.Value = m_nextDocNum.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                UsedLogger.TraceError(UDOResourceManager.FailToSetFocusInDocument, ex.ToString());
            }
        }

        internal override void OnInitFormData(string queryKey)
        {
            base.OnInitFormData(queryKey);
            // Only the blank-key path, which the base uses for a new entry, computes numbering; a
            // non-empty key was already handed to OnQueryData by the base.
            if (queryKey == "")
            {
                try
                {
                    DBDataSource dataSource = GetDataSource(0);
                    if (dataSource != null)
                    {
                        // The query loads the rows and the last one is taken as the most recent
                        // document. Example: a last DocNum of 41 and a DocEntry of 57 give next
                        // number 42 and current entry 57.
                        dataSource.Query();
                        if (dataSource.Size != 0)
                        {
                            string valueStr = dataSource.GetValue("DocNum", dataSource.Size - 1);
                            string entryStr = dataSource.GetValue("DocEntry", dataSource.Size - 1);
                            // The loaded rows are dropped and replaced by a single empty record so
                            // the form starts blank.
                            dataSource.Clear();
                            dataSource.InsertRecord(0);
                            m_nextDocNum = int.Parse(valueStr) + 1;
                            m_currentDocEntry = int.Parse(entryStr);
                            if (m_FormImp.Mode == BoFormMode.fm_ADD_MODE)
                            {
                                OnSetAddOrFindFocus();
                            }
                        }
                        else
                        {
                            // With an empty table the form gets one blank record with DocNum 1,
                            // and the entry base is 0.
                            dataSource.InsertRecord(0);
                            m_currentDocEntry = 0;
                            m_nextDocNum = 1;
                            dataSource.SetValue("DocNum", 0, m_nextDocNum.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    UsedLogger.TraceError(UDOResourceManager.FailToInitDocNum, ex.ToString());
                }
            }
        }

        /// <summary>
        /// Query form data
        /// </summary>
        internal override void OnQueryData(string queryKey)
        {
            if (ContainsItem(UDOResourceManager.DocFindKeyUID))
            {
                UiApiItemProxy item = GetChildItem(UDOResourceManager.DocFindKeyUID);
                // Cached on first use and reused by later queries.
                if (m_queryItem == null)
                {
                    m_queryItem = item.ItemSpecific as EditText;
                }
                FormImp.Mode = BoFormMode.fm_FIND_MODE;
                // The field is enabled explicitly, since the monitor may have disabled it in the
                // previous mode.
                item.ItemImp.Enabled = true;
                m_queryItem.String = queryKey;
                //查找按钮依赖于Ok按钮，最后才初始化，因此取不到Id，只要触发OK按钮的消息处理就可以了
                OkButtonItem.ItemImp.Click(BoCellClickType.ct_Regular);
            }
            else
            {
                UsedLogger.TraceError(UDOFormManagement.TranslationResource.UDOTranslationInfo.ErrInDocNumMissing, "");
            }
        }

        internal override void OnHandleFormDataAdd(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent)
        {
            base.OnHandleFormDataAdd(ref BusinessObjectInfo, out BubbleEvent);
            // The key is parsed only after the base has recorded a successful add.
            if (IsAddOperationSuccess)
            {
                try
                {
                    XmlDocument docEntry = new XmlDocument();
                    // ObjectKey is parsed as XML whose root element text holds the new DocEntry;
                    // an empty text leaves both counters unchanged.
                    docEntry.LoadXml(BusinessObjectInfo.ObjectKey);
                    XmlElement rootElement = docEntry.DocumentElement;
                    if (rootElement != null)
                    {
                        string value = rootElement.InnerText;
                        if (value != "")
                        {
                            int currEntry = int.Parse(value);
                            // Example: with stored entry 57 and new entry 58, the span is 1 and
                            // the next number goes from 42 to 43; a jump to entry 60 would advance
                            // it by 3.
                            int spanNum = currEntry - m_currentDocEntry;
                            m_currentDocEntry = currEntry;
                            m_nextDocNum += spanNum;
                        }
                    }
                    else
                    {
                        UsedLogger.TraceError(UDOResourceManager.InValidDocKeyInfo, "");
                    }
                }
                catch (Exception ex)
                {
                    UsedLogger.TraceError(UDOResourceManager.FailToHandleDocNum, ex.ToString());
                }
            }
        }
        #endregion
    }
}
