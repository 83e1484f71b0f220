/*
 * Form proxy base that adds form-level behaviour on top of the command form base. It rewrites the
 * form XML with a generated UID and context menu, tracks the active matrix by pane level, and
 * enables items per form mode. It asks for confirmation before remove and close, and adds or
 * deletes matrix lines through the DB data sources. The pane-level key in m_ActiveMatrixIndex
 * selects both the matrix in m_matrixMap and, parsed as an int, the data source for line edits. A
 * right-click stores the row that DeleteLine later removes. Subclasses override OnQueryData and
 * OnSetAddOrFindFocus.
 */
using System;
using System.Xml;
using SAPbouiCOM;
using UDOFormManagement.UDOActionEvent;
using UDOFormManagement.TranslationResource;

namespace UDOFormManagement.FormUtility
{
    /// <summary>
    /// Basic UDO User Define Form, Which implement the default menu stuff and 
    /// form status management stuff
    /// </summary>
    public abstract class UDOFormProxyBase : UDOCommandUtility.UDOCommandFormBase
    {
        #region Fields
        /// <summary>
        /// Built only when the form XML has no FormMenu node; otherwise it stays null, and the
        /// right-click and menu handlers check for that.
        /// </summary>
        private UDOFormMenu m_ContextMenu;
        private UiApiItemProxy m_OkButton;
        private UiApiItemProxy m_CancelButton;
        private UiApiItemProxy m_MatrixBorder;
        /// <summary>
        /// Pane level, as a string, of the matrix currently in use; Reset sets it to "1".
        /// </summary>
        private string m_ActiveMatrixIndex;
        /// <summary>
        /// Row last right-clicked in the active matrix; zero means no row, and OnDeleteLine then
        /// does nothing.
        /// </summary>
        private int m_CurrentMatrixRowIdx;
        private UDOFormCollection m_FormContainer;
        /// <summary>
        /// Set from the add event's ActionSuccess and read by the OK click handling.
        /// </summary>
        private bool m_bIsAddSuccessfully;
        /// <summary>
        /// Cached by subclasses on first use for focus and find handling.
        /// </summary>
        internal EditText m_defaultFocus;
        internal EditText m_queryItem;
        private long m_UDOTableType;

        /// <summary>
        /// Per-mode enable flags for the items that subclasses register.
        /// </summary>
        internal B1ItemAcessiableMonitor m_itemAccessMonitor;

        #endregion

        #region Default Constructor
       /// <summary>
        /// Default constructor: Init the B1 UDO system's form status and initialize other fields.
        /// If you need build your own form features, please override these settings.
        /// </summary>
        public UDOFormProxyBase()
        {
            // Reset runs first, so the active matrix key starts at "1" before the monitor is
            // built.
            this.Reset();
            this.m_itemAccessMonitor = new B1ItemAcessiableMonitor(this);
            // Defaults: registered items are disabled in add and OK modes and enabled in find
            // mode; all other modes keep false.
            this.m_itemAccessMonitor[(int)BoFormMode.fm_ADD_MODE] = false;
            this.m_itemAccessMonitor[(int)BoFormMode.fm_FIND_MODE] = true;
            this.m_itemAccessMonitor[(int)BoFormMode.fm_OK_MODE] = false;
        }

        /// <summary>
        /// Reset the status of the UDO form
        /// </summary>
        public void Reset()
        {
            m_ActiveMatrixIndex = "1";
            m_CurrentMatrixRowIdx = 0;
        }
        #endregion

        #region Properites
        /// <summary>
        /// Get current matrix
        /// </summary>
        public IMatrix ActiveMatrix
        {
            get
            {
                // Null when no matrix is mapped for the current pane level or the mapped item is
                // not an IMatrix.
                UiApiItemProxy matrix = GetMatrix(m_ActiveMatrixIndex);
                return matrix != null ? matrix.ItemSpecific as IMatrix : null;
            }
        }

        internal UiApiItemProxy OkButtonItem
        {
            get 
            {
                // Looked up lazily and cached; a failed lookup is logged and leaves the field
                // null, so the next access tries again.
                if (m_OkButton == null)
                {
                    try
                    {
                        m_OkButton = GetChildItem("1");
                    }
                    catch (Exception ex)
                    {
                        this.UsedLogger.TraceError(UDOResourceManager.FailToInitOKButton, ex.ToString());
                    }
                }
                return m_OkButton; 
            }
        }

        internal UiApiItemProxy CancelButtonItem
        {
            get
            {
                // Same lazy lookup as the OK button, for item "2".
                if (m_CancelButton == null)
                {
                    try
                    {
                        m_CancelButton = GetChildItem("2");
                    }
                    catch (Exception ex)
                    {
                        this.UsedLogger.TraceError(UDOResourceManager.FailToInitCancelButton, ex.ToString());
                    }
                }
                return m_CancelButton;
            }
        }

        /// <summary>
        /// Get the ok button
        /// </summary>
        public Button OKButton
        {
            get
            {
               // Null when the item or its specific object is missing or is not a Button.
               return  (OkButtonItem==null||OkButtonItem.ItemSpecific==null)?null:(OkButtonItem.ItemSpecific as Button);
            }
        }

        /// <summary>
        /// Get the cancel button
        /// </summary>
        public Button CancelButton
        {
            get
            {
                return (CancelButtonItem == null || CancelButtonItem.ItemSpecific == null) ? null : (CancelButtonItem.ItemSpecific as Button);
            }
        }
        /// <summary>
        /// Set the UDO Table type.
        /// </summary>
        internal long UDOTableType
        {
            set {m_UDOTableType=value;}
        }

        #endregion

        #region methods
       /// <summary>
        /// Get the Matrix info
        /// </summary>
        /// <param name="panelevel">The panelevel of current matrix</param>
        /// <returns>The info of the matrix</returns>
        public UiApiItemProxy GetMatrix(string panelevel)
        {
            UiApiItemProxy activeMatrix = null;

            // TryGetValue leaves activeMatrix null when the key is missing.
            m_matrixMap.TryGetValue(panelevel, out activeMatrix);

            return activeMatrix;
        }

        #endregion

        #region Internal properties
        /// <summary>
        /// Set or get the containder of the UDO form
        /// </summary>
        internal UDOFormCollection FormContainer
        {
            get { return m_FormContainer;}
            set { m_FormContainer = value; }
        }

        /// <summary>
        /// Set or get the status of the add operation
        /// </summary>
        internal bool IsAddOperationSuccess
        {
            set { m_bIsAddSuccessfully = value; }
            get { return m_bIsAddSuccessfully; }
        }

        #endregion

        #region workflow methods
        internal override void OnInitItem()
        {
            base.OnInitItem();
            // This item serves as the border around the matrix; OnHandleFormResize resizes it only
            // when the lookup returned a value.
            m_MatrixBorder = GetChildItem("U_RC");
        }

        internal override void OnInitFormMenu()
        {
            const string FormMenu = "FormMenu";
            XmlNode menuTag = null;
            // Edits the form XML before load; the menu is added only when a form node exists and
            // has no FormMenu child, so an existing menu is kept.
            XmlNode rootTag = m_CurrentDoc.SelectSingleNode("descendant::form");
            if (rootTag != null)
            {
                menuTag = rootTag.SelectSingleNode(FormMenu);
                if (menuTag == null)
                {
                    menuTag = m_CurrentDoc.CreateNode(XmlNodeType.Element, FormMenu, "");
                    m_ContextMenu = new UDOFormMenu(this);
                    // BuildFormMenu adds items through m_ContextMenu, which is why the field is
                    // assigned before this call.
                    BuildFormMenu(m_ContextMenu);
                    m_ContextMenu.BuildFormMenuItems();
                    menuTag.InnerXml = m_ContextMenu.ToString();
                    // The new menu node is appended as the last child of the form node.
                    rootTag.InsertAfter(menuTag, rootTag.LastChild);
                }
            }
        }

        internal override void OnPrevLoad()
        {
            base.OnPrevLoad();
            XmlNode rootTag = m_CurrentDoc.SelectSingleNode("descendant::form");
            if (rootTag != null)
            {
                m_ObjectType = rootTag.Attributes["ObjectType"].Value;
                // The UID combines the resource prefix, the object type and the form index, so two
                // instances of one object type differ only by index.
                rootTag.Attributes["uid"].Value = UDOResourceManager.UDOFormUIDPrefix + m_ObjectType + m_formIndex.ToString();
                // The form loads hidden and uses item "1" as its default button.
                rootTag.Attributes["visible"].Value = "0";
                m_FormUID = rootTag.Attributes["uid"].Value;
                rootTag.Attributes["default_button"].Value = "1";
            }
        }

        internal override void OnAfterLoad()
        {
            // Resets the active matrix to pane 1 and clears the stored row before the base load
            // work.
            this.Reset();
            base.OnAfterLoad();
            FormImp.EnableFormatSearch();
        }

        internal override void OnInitFormData(string queryKey)
        {
            // A non-empty key opens an existing record through OnQueryData; an empty key means a
            // new entry, with one blank line seeded in each empty matrix.
            if (queryKey != "")
            {
                try
                {
                    OnQueryData(queryKey);
                }
                catch (Exception ex)
                {
                    UsedLogger.TraceError(UDOResourceManager.FailToBrowserData, ex.ToString());
                }
            }
            else
            {
                try
                {
                    AddFirstLineToAllMatrix();
                }
                catch (Exception ex)
                {
                    UsedLogger.TraceError(UDOResourceManager.FailToInitData, ex.ToString());
                }
            }
        }


        internal virtual void OnQueryData(string queryKey)
        {
            return;
        }

        internal override void OnHandleRightClickEvent(ref ContextMenuInfo eventInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
            // Handled only before the action and only for this form's events.
            if (eventInfo.BeforeAction && (eventInfo.FormUID == FormUID))
            {
                UiApiItemProxy activeMatrix = GetMatrix(m_ActiveMatrixIndex);
                // A click on the active matrix stores the row for a later delete; clicks elsewhere
                // leave the last stored row unchanged.
                if ((activeMatrix != null) && (eventInfo.ItemUID == activeMatrix.UID))
                {
                    m_CurrentMatrixRowIdx = eventInfo.Row;
                }
                if(m_ContextMenu!=null)
                {
                    // A click on a cell gives the additional menu state; a click anywhere else
                    // gives the unified one.
                    if ((eventInfo.Row != -1) && (eventInfo.ColUID != ""))
                    {
                        m_ContextMenu.UpdateStatus((int)UDOMenuActionType.ADDITIONAL_RIGHT_MENU);
                    }
                    else
                    {
                        m_ContextMenu.UpdateStatus((int)UDOMenuActionType.UNIFIED_RIGHT_MENU);
                    }
                }
            }
        }

        internal override void OnHandleMenuEvent(ref MenuEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            // Menu events are processed only while the form is activated; otherwise they pass
            // through with BubbleEvent true.
            if (FormState == UserDefinedFormState.UDFS_Activated)
            {
                //Handle form mode changes
                if (!pVal.BeforeAction)
                {
                    // After any of these four menu actions, the form seeds lines in add mode,
                    // reapplies the item enable flags for the new mode and sets focus.
                    if ((pVal.MenuUID == "1282")
                        || (pVal.MenuUID == "1281")
                        || (pVal.MenuUID == "1284")
                        || (pVal.MenuUID == "1285"))
                    {
                        if (m_FormImp.Mode == BoFormMode.fm_ADD_MODE)
                        {
                            AddFirstLineToAllMatrix();
                        }
                        UpdateFormItemStatus();
                        OnSetAddOrFindFocus();
                    }
                }

                //Handle record remove operation
                if ((pVal.BeforeAction == true) && (pVal.MenuUID == "1283"))
                {
                    // A confirmation box is shown before removal: button 1 lets the event through,
                    // button 2 cancels it, and any other result keeps BubbleEvent true.
                    int answer = 1;
                    answer = m_app.MessageBox(TranslationResource.UDOTranslationInfo.RemovalReminding, 1, TranslationResource.UDOTranslationInfo.OKButtonCaption, 
                        TranslationResource.UDOTranslationInfo.CancelButtonCaption, UDOResourceManager.Empty);
                    switch (answer)
                    {
                        case 1: //YES
                            BubbleEvent = true;
                            break;
                        case 2: //NO
                            BubbleEvent = false;
                            break;
                        default:
                            break;
                    }
                    // Returning here means the context menu never sees the remove event.
                    return;
                }
                else if (pVal.MenuUID == "1286")
                {
                    // Close asks for confirmation the same way before the action; after it, only
                    // focus is reset.
                    if (pVal.BeforeAction == true)
                    {
                        int answer = 1;
                        answer = m_app.MessageBox(TranslationResource.UDOTranslationInfo.CloseReminding, 1,
                            TranslationResource.UDOTranslationInfo.OKButtonCaption, TranslationResource.UDOTranslationInfo.CancelButtonCaption, UDOResourceManager.Empty);
                        switch (answer)
                        {
                            case 1: //YES
                                BubbleEvent = true;
                                break;
                            case 2: //NO
                                BubbleEvent = false;
                                break;
                            default:
                                break;
                        }
                        return;
                    }
                    else
                    {
                        OnSetAddOrFindFocus();
                        return;
                    }
                }

                // Every other menu ID goes to the context menu, whose result decides whether the
                // event continues.
                if (m_ContextMenu != null)
                {
                    BubbleEvent = m_ContextMenu.DoMenuAction(ref pVal);
                }
            }
        }

        internal override void OnHandleFormDataAdd(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
            if (!BusinessObjectInfo.BeforeAction)
            {
                try
                {
                    // The outcome is recorded only after the add; before the action the flag keeps
                    // its previous value.
                    m_bIsAddSuccessfully = BusinessObjectInfo.ActionSuccess;
                }
                catch (Exception e)
                {
                    e.ToString();
                }
            }
        }

        internal override void OnHandleFormDataUpdate(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
            if(BusinessObjectInfo.BeforeAction)
            {
                try
                {
                    // Freezing before the update and unfreezing after it suppresses redraw across
                    // the two event phases.
                    m_FormImp.Freeze(true);
                }
                catch(Exception ex)
                { 
                    UsedLogger.TraceError(UDOResourceManager.ErrInFormDataUpdateBefore, ex.ToString()); 
                }
            }
            else
            {
                try
                {
                    m_FormImp.Freeze(false);
                }
                catch (Exception ex) 
                { 
                    UsedLogger.TraceError(UDOResourceManager.ErrInFormDataUpdateAfter, ex.ToString()); 
                }
            }
        }

        internal override void OnHandleItemPressed(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            if (!pVal.BeforeAction)
            {
                BoFormItemTypes type = OnHitTest(pVal.ItemUID);
                if (type == BoFormItemTypes.it_FOLDER)
                {
                    // After a folder press, the form's current pane level becomes the active
                    // matrix key.
                    m_ActiveMatrixIndex = m_FormImp.PaneLevel.ToString();
                }
            }
        }

        internal override void OnHandleClose(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            // The base result overwrites the preceding true.
            base.OnHandleClose(ref pVal, out BubbleEvent);
            if (pVal.BeforeAction)
            {
                // Before closing, the form removes itself from its container.
                m_FormContainer.CloseForm(this);
            }
        }

        internal override void OnHandleFormResize(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            if (m_MatrixBorder != null && !pVal.BeforeAction)
            {
                UiApiItemProxy activeMatrix = GetMatrix(m_ActiveMatrixIndex);
                if (activeMatrix != null)
                {
                    // Example: a matrix 200 high and 300 wide gives a border 245 high and 323
                    // wide.
                    this.m_MatrixBorder.ItemImp.Height = activeMatrix.ItemImp.Height + 75 - 30;
                    this.m_MatrixBorder.ItemImp.Width = activeMatrix.ItemImp.Width + 23;
                }
            }
        }

        internal override void OnHandleFormatSearchCompleted(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            // Event rows are 1-based. Each data source bound to a column of the active matrix gets
            // the row minus one as its offset, and then GetLineData is called for that row.
            if (!pVal.BeforeAction && pVal.Row > 0)
            {
                if (pVal.ItemChanged)
                {
                    // For DBDataSource type  rendering           
                    UiApiItemProxy activeMatrix = GetMatrix(m_ActiveMatrixIndex);
                    if (activeMatrix != null)
                    {
                        Matrix mtrx = activeMatrix.ItemSpecific as Matrix;
                        int colCount = mtrx.Columns.Count;
                        for (int i = 0; i < colCount; i++)
                        {
                            string strTableName = mtrx.Columns.Item(i).DataBind.TableName;
                            // Every column's bound table is compared with every data source, so a
                            // source bound to several columns gets the same offset more than once.
                            for (int j = 0; j < m_DataSources.Length; j++)
                            {
                                if (GetDataSource(j).TableName == strTableName)
                                {
                                    GetDataSource(j).Offset = pVal.Row - 1;
                                }
                            }
                        }
                        mtrx.GetLineData(pVal.Row);
                       
                    }
                }
            }
        }
        #endregion

        #region Virtual methods
       /// <summary>
        /// Virtual method of building the form menu. This is an template method, You need to Override
        /// it when you want to build different functional pane menu.
        /// UDOFormMenuItem.BuildFormMenu is a abstract method, You need extend the UDOFormMenuItem and Override its BuildFormMenu. Building the menu item you want.
        /// Finaly add them to context menu through m_ContextMenu.AddItem. Thus, will build a distinct menu for each form
        /// </summary>
        internal virtual void BuildFormMenu(UDOFormMenu menu)
        {
            // Delete-line and add-line items are added only when the form has at least one matrix;
            // their UIDs are the object type plus a fixed suffix.
            if (m_matrixMap != null && m_matrixMap.Count > 0)
            {
                UDOFormMenuItem delLine = new UDODeleteLineMenuItem(menu);
                delLine.UID = m_ObjectType + "_Remove_Line";
                delLine.DisplayName = UDOFormManagement.TranslationResource.UDOTranslationInfo.MenuDelLine;
                m_ContextMenu.AddItem(delLine);

                UDOFormMenuItem addLine = new UDOAddLineMenuItem(menu);
                addLine.UID = m_ObjectType + "_Add_Line";
                addLine.DisplayName = UDOFormManagement.TranslationResource.UDOTranslationInfo.MenuAddLine;
                m_ContextMenu.AddItem(addLine);
            }
        }
        #endregion

        #region Matrix editable methods
       /// <summary>
        /// Activate the cell of the active matrix
        /// </summary>
        internal void ActivateCell(ItemEvent pVal)
        {
            try
            {
                IMatrix activeMatrix = this.ActiveMatrix;
                if (activeMatrix != null)
                {
                    // Rows beyond the matrix are skipped; the cell is activated only if it is an
                    // EditText in an editable column.
                    if (pVal.Row <= activeMatrix.RowCount)
                    {
                        EditText cell = activeMatrix.GetCellSpecific(pVal.ColUID, pVal.Row) as EditText;
                        if ((cell != null) && (activeMatrix.Columns.Item(pVal.ColUID).Editable))
                        {
                            cell.Active = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UsedLogger.TraceError(UDOResourceManager.FailToActiveCell, ex.ToString());
                // The exception is rethrown after logging, so the caller also sees the failure.
                throw;
            }
        }

        /// <summary>
        /// Change the current matrix and update the form settings.
        /// </summary>
        internal void DynamicChangeFormSetting()
        {
            UiApiItemProxy activeMatrix = GetMatrix(m_ActiveMatrixIndex);
            if (activeMatrix != null)
            {
                FormImp.Settings.MatrixUID = activeMatrix.UID;
            }
        }

        internal void UpdateFormItemStatus()
        {
            // Applies the monitor's flags for the current mode, then updates the form.
            this.m_itemAccessMonitor.ApplyStatus((int)m_FormImp.Mode);
            m_FormImp.Update();
        }

        internal void AddFirstLineToAllMatrix()
        {
            // idx starts at 1 and counts every map entry in the map's enumeration order,
            // non-matrix ones included, so data source 0 is never touched here.
            int idx = 1;
            foreach (UiApiItemProxy item in m_matrixMap.Values)
            {
                IMatrix matrix = item.ItemSpecific as IMatrix;
                if (matrix != null) 
                {
                    if (matrix.RowCount == 0)
                    {
                        OnAddLineIntoMatrix(matrix, idx);
                    }
                }
                idx++;
            }
        }

        private void OnAddLineIntoMatrix(IMatrix matrix,int dataSourceIndex)
        {
            const string lineNum = "1";
            int index = 0;
            try
            {
                DBDataSource dataSource = GetDataSource(dataSourceIndex);
                if (dataSource != null)
                {
                    // The source is cleared and given one record with LineId "1", and then the
                    // matrix reloads from it.
                    dataSource.Clear();
                    dataSource.InsertRecord(index);
                    dataSource.SetValue("LineId", index, lineNum);
                    matrix.LoadFromDataSourceEx(false);
                }
            }
            catch (Exception e)
            {
                UsedLogger.TraceError(UDOResourceManager.FailToAddLine, e.ToString());
            }
        }

       /// <summary>
        /// Add a new Row into the active matrix.
        /// </summary>
        internal void AddNewLine()
        {
            try
            {
                // Focus is set back on the current cell before the add; a null focus skips this
                // step.
                CellPosition cell = ActiveMatrix.GetCellFocus();
                if (cell != null)
                {
                    ActiveMatrix.SetCellFocus(cell.rowIndex, cell.ColumnIndex);
                }
                OnAddLine();
            }
            catch (Exception ex)
            {
                UsedLogger.TraceError(UDOResourceManager.FailToAutoAddLine, ex.ToString());
            }
        }

       /// <summary>
        /// Delete the activeMatrix's specified line
        /// </summary>
        internal void DeleteLine()
        {
            OnDeleteLine();
        }

       /// <summary>
        /// This method is used to add Line into matrix
        /// </summary>
        private void OnAddLine()
        {
            try
            {
                // The form is frozen during the edit and unfrozen in finally, even when the edit
                // fails.
                m_FormImp.Freeze(true);
                // Outside add mode, the form is put in OK mode first and moved to update mode
                // after the line is added.
                if (m_FormImp.Mode != BoFormMode.fm_ADD_MODE)
                {
                    m_FormImp.Mode = BoFormMode.fm_OK_MODE;
                }
                int rowCnt = ActiveMatrix.RowCount;
                if (rowCnt >= 0)
                {
                    // The active pane level also serves as the data source index.
                    DBDataSource dataSource = GetDataSource(int.Parse(m_ActiveMatrixIndex));
                    if (dataSource != null)
                    {
                        // Flushing first keeps edits in existing rows when the matrix reloads from
                        // the source.
                        ActiveMatrix.FlushToDataSource();
                        int lineNum = 1;
                        if (rowCnt > 0)
                        {
                            dataSource.InsertRecord(rowCnt);
                            // Example: three rows whose last LineId is 7 insert record 3 with
                            // LineId 8; an empty last LineId leaves the new record's LineId unset.
                            string Id = dataSource.GetValue("LineId", rowCnt - 1);
                            if (Id != "")
                            {
                                lineNum = int.Parse(Id) + 1;
                                dataSource.SetValue("LineId", rowCnt, lineNum.ToString());
                            }
                        }
                        else
                        {
                            // With no rows, this sets LineId 1 on record 0, inserting that record
                            // first when the data source holds none.
                            if (dataSource.Size == 0)
                            {
                                dataSource.InsertRecord(0);
                            }
                            dataSource.SetValue("LineId", rowCnt, lineNum.ToString());
                        }
                        ActiveMatrix.LoadFromDataSourceEx(false);
                    }
                    if (m_FormImp.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        m_FormImp.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                else if (m_FormImp.Mode == BoFormMode.fm_OK_MODE)
                {
                    m_FormImp.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception ex)
            {
                UsedLogger.TraceError(UDOResourceManager.FailToAddLine, ex.ToString());
            }
            finally
            {
                m_FormImp.Freeze(false);
            }
        }

       /// <summary>
        /// This method is used to delete specified line among specified matrix
        /// </summary>
        private void OnDeleteLine()
        {
            try
            {
                int rowCnt = ActiveMatrix.RowCount;
                // Requires a row stored by a right-click on the active matrix. The row is deleted
                // and the matrix is flushed back to its source, and outside add mode the form is
                // marked for update.
                if ((rowCnt > 0) && (m_CurrentMatrixRowIdx > 0))
                {
                    ActiveMatrix.DeleteRow(m_CurrentMatrixRowIdx);
                    ActiveMatrix.FlushToDataSource();
                    if (m_FormImp.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        m_FormImp.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception ex)
            {
                UsedLogger.TraceError(UDOResourceManager.FailToRemoveLine, ex.ToString());
            }
        }
        #endregion

        #region Matrix and Navigation work flow method
      /// <summary>
        /// Set the form's additional facility
        /// </summary>
        internal virtual void OnSetAddOrFindFocus()
        {
            // The default does nothing; the document and master-data forms override it.
            return;
        }
        #endregion
    }
}
