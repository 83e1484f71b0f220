/*
 * Wraps a form built from form-definition XML. Initialize sets the application and logger and
 * creates the XML document. OpenBySRFString then parses the XML and runs a fixed chain of
 * overridable steps: pre-load, customization, data-source and item-proxy setup, menu setup, event
 * registration on the first open only, batch load into the application, data init and post-load.
 * Item and form-data events are routed through delegate arrays indexed by event type, which
 * derived classes fill by overriding OnRegsterEventHandler. A state field tracks the lifecycle and
 * decides whether a full reopen may run.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Security.Permissions;
using SAPbouiCOM;
using UDOFormManagement.CommonUtility;
using System.Security.Policy;
using UDOFormManagement.UDOExtensionPackage;

namespace UDOFormManagement.FormUtility
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets instances be used by reference across application
    /// domains, matching the stored CurrentDomain.
    /// </summary>
    public abstract class UserDefinedFormBase : MarshalByRefObject
    {

        #region  delegate def
        internal delegate void ItemEventDelegate(ref ItemEvent pVal, out bool BubbleEvent);
        internal delegate void FormDataEventDelegate(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent);
        #endregion
        
        #region form's identity stub
        /// <summary>
        /// Created in Initialize, so Initialize must run before any open call, otherwise LoadXml
        /// has no document to fill.
        /// </summary>
        internal XmlDocument m_CurrentDoc;
        internal string m_FormUID;
        string m_FormType;
        internal SAPbouiCOM.Form m_FormImp;
        internal SAPbouiCOM.Application m_app;
        SAPbouiCOM.Forms m_ParentFormCollection;
        #endregion 

        #region child ui_api items collection
        /// <summary>
        /// m_matrixMap is keyed by each matrix's from_pane attribute, while m_UIItems is keyed by
        /// uid and holds every item that was built successfully.
        /// </summary>
        internal Dictionary<string, UiApiItemProxy> m_matrixMap;
        internal Dictionary<string, UiApiItemProxy> m_UIItems;
        /// <summary>
        /// Slots follow the order of the datasource action's children, so GetDataSource(idx) refers
        /// to position in the XML. A slot stays null if its proxy failed.
        /// </summary>
        internal object[] m_DataSources;
        #endregion
        
        #region assemble grab apps
        AppDomain m_CurrentDomain;
        string m_Assembly;
        #endregion

        #region form's status
        UserDefinedFormState m_FormState;
        UDOFormManagement.CommonUtility.IUDOLogger m_UsedLogger;
        internal long m_formIndex;
        string m_activeFolderUID;
        internal string m_ObjectType;
        ItemEventDelegate[] m_ItemEventDels;
        FormDataEventDelegate[] m_FormDataEventDels;
        /// <summary>
        /// Item delegates are indexed directly by event-type value, and form-data delegates by
        /// their offset from et_FORM_DATA_ADD. One handler per slot is kept, and an empty slot
        /// means no handler.
        /// </summary>
        public UserDefinedFormBase()
        {
            m_FormState = UserDefinedFormState.UDFS_Initlizing;
            m_formIndex = 0;
            m_ItemEventDels = new ItemEventDelegate[60];
            m_FormDataEventDels = new FormDataEventDelegate[40];

        }
        public string FormUID
        {
            get { return m_FormUID; }
        }
        public string FormType
        {
            get { return m_FormType; }
        }
        public SAPbouiCOM.Forms ParentFormCollection
        {
            get
            {
                if (m_ParentFormCollection == null)
                {
                    m_ParentFormCollection = m_app.Forms;
                }
                return m_ParentFormCollection;
            }
        }
        public string ObjectType
        {
            get { return m_ObjectType; }
        }
        /// <summary>
        /// Returns null for an unknown uid. TryGetValue throws when uid is null or OnInitItem has
        /// not yet built the map; that error is logged and rethrown.
        /// </summary>
        public UiApiItemProxy GetChildItem(string uid)
        {
            UiApiItemProxy uic = null;
            try
            {
                m_UIItems.TryGetValue(uid, out uic);
                
            }
            catch (Exception error)
            {
                UsedLogger.TraceError("GetChildItem failed; uid: " + uid + " is not valid! \n", 
                                                                         error.ToString());
                throw;
            }
            
            return uic;
        }
        public Boolean ContainsItem(string uid)
        {
            return m_UIItems.ContainsKey(uid);
        }

        /// <summary>
        /// Looked up lazily by UID once the form exists in the application. A failed lookup is
        /// logged and returns null, and the next access tries again.
        /// </summary>
        public SAPbouiCOM.Form FormImp
        {
            get 
            { 
                if (m_FormImp == null)
                {
                    try
                    {
                        m_FormImp = m_app.Forms.Item(m_FormUID);        
                    }
                    catch (Exception error)
                    {
                        m_UsedLogger.TraceError(UDOResourceManager.FailToInitFormImp, error.ToString());
                    }
                }
                
                return m_FormImp; 
            }
        }
        internal AppDomain CurrentDomain
        {
            get { return m_CurrentDomain; }
            set { m_CurrentDomain = value; }
        }
        internal string ImplementationAssembly
        {
            get { return m_Assembly; }
            set { m_Assembly = value; }
        }
        internal IUDOLogger UsedLogger
        {
            get { return m_UsedLogger; }
        }
        internal UserDefinedFormState FormState
        {
            get { return m_FormState; }
        }

        internal long FormIndex
        {
            set { m_formIndex = value; }
        }
        #endregion

        #region form's open opreation
        /// <summary>
        /// Runs only in the initializing or closed state; in any other state the call does nothing.
        /// Data sources and item proxies are built before menu and item customization so those
        /// steps can use them. Registration happens only on the first open, because a reopen after
        /// close starts from Closed, not Initializing. Any step failure is logged and rethrown,
        /// leaving the state wherever the failing step left it.
        /// </summary>
        internal void OpenBySRFString(string file, string queryKey)
        {
            if (m_FormState == UserDefinedFormState.UDFS_Initlizing || m_FormState == UserDefinedFormState.UDFS_Closed)
            {
                try
                {
                    m_CurrentDoc.LoadXml(file);
                    //do some custom work; add new field in srf, add remove item in sfr
                    OnPrevLoad();
                    OnCustomizeForm();
                    OnInitDataSource();
                    OnInitItem();
                    OnInitFormMenu();
                    OnCustomizeItem();
                    //register event after the first load
                    //so you can add itmes in onload function
                    if (m_FormState == UserDefinedFormState.UDFS_Initlizing)
                    {
                        OnRegsterEventHandlerInternal();
                        m_FormState = UserDefinedFormState.UDFS_EventRegistered;
                    }
                   
                    // OnLoad moves the state to Activated, so a further call while the form is
                    // open is ignored.
                    OnLoad();
                    OnInitFormData(queryKey);
                    OnAfterLoad();
                }
                catch (System.Exception error)
                {
                    UsedLogger.TraceError(UDOResourceManager.FailToLoadUIAPIForm, error.ToString());
                    throw;
                }
            }
            

        }

        /// <summary>
        /// Skips parsing and proxy setup. It reloads the current XML into the application,
        /// re-initializes data with the new key, and shows the form again.
        /// </summary>
        internal void OpenExistInstance(string queryKey)
        {
            OnLoad();
            OnInitFormData(queryKey);
            OnAfterLoad();
        }

        protected virtual void OnCustomizeForm()
        {

        }

        protected virtual void OnCustomizeItem()
        {

        }
        /// <summary>
        /// With no package, the logger writes to the console through the application. With a
        /// package, it writes to a file at the package's log path.
        /// </summary>
        internal virtual void Initialize(SAPbouiCOM.Application b1app, UDOPackage package)
        {
            if (package == null)
            {
                m_UsedLogger = UDOLogManager.GetLogger(UDOLogType.ULT_Console, b1app);
            }
            else
            {
                m_UsedLogger = UDOLogManager.GetLogger(UDOLogType.ULT_File, package.LogPath);
            }
            m_app = b1app;
            try
            {
                m_CurrentDoc = new XmlDocument();

            }
            catch (System.Exception error)
            {
                UsedLogger.TraceError(UDOResourceManager.FailToCreateUDOForm, 
                                                                 error.ToString());
                throw;
            }


        }

        /// <summary>
        /// Reads the FormType attribute of the first form element in document order and adopts it
        /// only under the condition below. Without a form element nothing changes.
        /// </summary>
        internal virtual void OnPrevLoad()
        {
            //only support UDO instance distingushing
                XmlNode fromNode = m_CurrentDoc.SelectSingleNode("descendant::form");
                if (fromNode != null)
                {
     
                    string newFormType = fromNode.Attributes["FormType"].Value;
                    if (m_FormType != "" && m_FormType != newFormType)
                    {
                        m_FormType = newFormType;
                    
                    }
                }
        }

        /// <summary>
        /// Hands the whole XML to LoadBatchActions, which creates or updates the form in the
        /// application, then marks the form as activated.
        /// </summary>
        internal virtual void OnLoad()
        {
            string OutString = m_CurrentDoc.InnerXml.ToString();
            m_app.LoadBatchActions(ref OutString);
            m_FormState = UserDefinedFormState.UDFS_Activated;
        }

        /// <summary>
        /// Selects the folder remembered by OnInitItem so that tab opens in front. The finally
        /// block makes the form visible even when selection fails, before the error is rethrown.
        /// </summary>
        internal virtual void OnAfterLoad()
        {
            try
            {
                if (m_activeFolderUID != null && m_activeFolderUID != UDOResourceManager.EmptyString)
                {
                    UiApiItemProxy activeFolder = GetChildItem(m_activeFolderUID);
                    if (activeFolder != null)
                    {
                        Folder folder = activeFolder.ItemSpecific as Folder;
                        if (folder != null)
                        {
                            folder.Select();
                        }
                    }

                }
            }
            catch (System.Exception error)
            {
                UsedLogger.TraceError(UDOResourceManager.FailInAfterLoad, error.ToString());
                throw;
            }
            finally
            {
                FormImp.Visible = true;
            }

        }

        internal virtual void OnInitFormData(string queryKey)
        {
     
        }
        


        #endregion

        #region OnLoad helper method
        /// <summary>
        /// Builds one proxy per child of the first action that contains a datasource. For example,
        /// with three children where the second fails, the result is [proxy, null, proxy]. Index
        /// advances in finally so later slots stay aligned with their XML position.
        /// </summary>
        void OnInitDataSource()
        {
            XmlNode datasourceNode = m_CurrentDoc.SelectSingleNode("descendant::action[datasource]");
            if (datasourceNode != null && datasourceNode.HasChildNodes)
            {
                m_DataSources = new object[datasourceNode.ChildNodes.Count];
                String tableName;
                XmlNode sourceNode = datasourceNode.FirstChild;
                int index = 0;
                while (sourceNode != null)
                {
                    
                    tableName = sourceNode.Attributes["tablename"].Value;

                    // A source that fails is logged and its slot left empty.
                    try
                    {
                        UIApiDataSourceProxy dataSource = new UIApiDataSourceProxy(tableName);
                        m_DataSources[index] = dataSource;
                    }
                    catch (System.Exception error)
                    {
                        UsedLogger.TraceError(UDOResourceManager.FailToInitDataSource, error.ToString());
                    }
                    finally
                    {
                        sourceNode = sourceNode.NextSibling;
                        index++;
                    }
                    
                }
            }
        }
        /// <summary>
        /// Both maps are rebuilt from scratch on every full open. Matrix items (type 127) go into
        /// both maps, folders (type 99) and all other types into m_UIItems only. Failures for
        /// matrices and folders are logged and skipped. Any other item type has no guard, so its
        /// failure, including a duplicate uid on Add, aborts the whole open.
        /// </summary>
        internal virtual void OnInitItem()
        {
            //init m_matrixMap
            m_matrixMap = new Dictionary<string, UiApiItemProxy>();
            //init m_UIItem
            //I will use it to store our items
            m_UIItems = new Dictionary<string, UiApiItemProxy>();
            XmlNode itemAction = m_CurrentDoc.SelectSingleNode("descendant::action[item]");
            if (itemAction != null && itemAction.HasChildNodes)
            {
                // Only the first folder in document order becomes active. For example, folders F1
                // then F2 leave m_activeFolderUID set to F1.
                int seenFolderCount = 0;
                XmlNode item = itemAction.FirstChild;
                while (item != null)
                {
                    String type = item.Attributes["type"].Value;
                    String uid = item.Attributes["uid"].Value;
                    String fromPane = item.Attributes["from_pane"]
                                                                .Value;
                    //type, uid, from_pane;
                    if (type == "127")
                    {
                        try
                        {
                            UiApiItemProxy itemProxy = new UiApiItemProxy(this, uid);
                            if (itemProxy != null)
                            {
                                m_matrixMap.Add(fromPane, itemProxy);
                                m_UIItems.Add(uid, itemProxy);
                            }
                        }
                        catch (System.Exception error)
                        {
                            UsedLogger.TraceError(UDOResourceManager.FailToInitMatrix, error.ToString());
                        }


                    }
                    else if (type == "99")
                    {
                        try
                        {
                            UiApiItemProxy itemProxy = new UiApiItemProxy(this, uid);
                            if (itemProxy != null)
                            {
                                if (seenFolderCount == 0)
                                {
                                    m_activeFolderUID = uid;
                                }
                                m_UIItems.Add(uid, itemProxy);
                                seenFolderCount++;
                            }
                        }
                        catch (System.Exception error)
                        {
                            UsedLogger.TraceError(UDOResourceManager.FailToInitTabControl,
                                                                           error.ToString());
                        }
                    }
                    else
                    {
                        UiApiItemProxy itemProxy = new UiApiItemProxy(this, uid);
                        m_UIItems.Add(uid, itemProxy);
                    }
                    item = item.NextSibling;

                }
            }
        }

        internal virtual void OnInitFormMenu()
        {
            //need to be overrided in derived class
        }

        /// <summary>
        /// Returns null after logging when the slot is empty, idx is out of range, or the data
        /// source cannot be resolved on the form.
        /// </summary>
        internal DBDataSource GetDataSource(int idx)
        {
            DBDataSource dbSource = null;

            try
            {
                UIApiDataSourceProxy source = m_DataSources[idx] as UIApiDataSourceProxy;                
                dbSource = source.GetDataSource(FormImp);
            }
            catch (Exception ex)
            {
                UsedLogger.TraceError(UDOResourceManager.FailToInitDataSourceImp, ex.ToString());
            }

            return dbSource;
        }
        #endregion

        #region helper method exposed to derived class
        /// <summary>
        /// Returns 0 when no item has this uid.
        /// </summary>
        protected BoFormItemTypes OnHitTest(string uid)
        {
            UiApiItemProxy item = GetChildItem(uid);
            if (item != null)
            {
                return item.Type;
            }
            return 0;
        }
        #endregion

        #region ui_api event delegate and register

        internal void RegisterItemEvent(BoEventTypes EventType, 
                                    ItemEventDelegate itemEventDelegate)
        {
            m_ItemEventDels[(int)EventType] = itemEventDelegate;
        }

        /// <summary>
        /// The offset places et_FORM_DATA_ADD in slot 0. A later registration for the same type
        /// replaces the earlier one.
        /// </summary>
        internal void RegisterFormDataEvent(BoEventTypes EventType, 
                                    FormDataEventDelegate formDataEventDelegate)
        {
            m_FormDataEventDels[(int)EventType - (int)BoEventTypes.et_FORM_DATA_ADD] 
                                                              = formDataEventDelegate;
        }

        /// <summary>
        /// Errors from the overridable registration are logged but not rethrown. The open continues
        /// with whatever was registered before the failure, and the state still becomes
        /// EventRegistered.
        /// </summary>
        void OnRegsterEventHandlerInternal()
        {
            try
            {
                OnRegsterEventHandler();
            }
            catch (System.Exception error)
            {
                if (m_UsedLogger != null)
                {
                    m_UsedLogger.TraceError(UDOResourceManager.FailToRegiserEventHandler, error.ToString());
                }
            }
        }
        /// <summary>
        /// Form-data load and delete handlers are not registered here, so by default those events
        /// reach no handler.
        /// </summary>
        internal virtual void OnRegsterEventHandler()
        {
            //User can overlide this method, to register delegate binding
            RegisterItemEvent(BoEventTypes.et_ITEM_PRESSED, new ItemEventDelegate(OnHandleItemPressed));
            RegisterItemEvent(BoEventTypes.et_FORM_CLOSE, new ItemEventDelegate(OnHandleClose));
            RegisterItemEvent(BoEventTypes.et_FORM_ACTIVATE, new ItemEventDelegate(OnHandleActive));
            RegisterItemEvent(BoEventTypes.et_FORM_DEACTIVATE, new ItemEventDelegate(OnHandleDeactive));
            RegisterItemEvent(BoEventTypes.et_KEY_DOWN, new ItemEventDelegate(OnHandleKeyDown));
            RegisterItemEvent(BoEventTypes.et_FORM_RESIZE, new ItemEventDelegate(OnHandleFormResize));
            RegisterItemEvent(BoEventTypes.et_FORMAT_SEARCH_COMPLETED, new ItemEventDelegate(OnHandleFormatSearchCompleted));

            RegisterFormDataEvent(BoEventTypes.et_FORM_DATA_ADD, new FormDataEventDelegate(OnHandleFormDataAdd));
            RegisterFormDataEvent(BoEventTypes.et_FORM_DATA_UPDATE, new FormDataEventDelegate(OnHandleFormDataUpdate));
        }

        /// <summary>
        /// BubbleEvent starts as true, and a registered handler may set it to false to stop the
        /// event. Unregistered event types leave it true.
        /// </summary>
        internal virtual void OnHandleItemEvent(ref ItemEvent pVal, out bool BubbleEvent)
        {
            //first we init the output
            BubbleEvent = true;
            //then we check if there is a event handler was registered

            int idx = (int)pVal.EventType;
            if (m_ItemEventDels[idx] != null)
            {
                m_ItemEventDels[idx](ref pVal, out BubbleEvent);
            }
        }

        internal virtual void OnHandleFormDataEvent(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent)
        {
            //first we init the output
            BubbleEvent = true;
            //then we check if there is a event handler was registered

            int idx = (int)BusinessObjectInfo.EventType - (int)BoEventTypes.et_FORM_DATA_ADD;
            if (m_FormDataEventDels[idx] != null)
            {
                m_FormDataEventDels[idx](ref BusinessObjectInfo, out BubbleEvent);
            }
        }

        internal virtual void OnHandleRightClickEvent(ref ContextMenuInfo eventInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        internal virtual void OnHandleMenuEvent(ref MenuEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        internal virtual void OnHandleItemPressed(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        internal virtual void OnHandleKeyDown(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        /// <summary>
        /// Setting Closed allows OpenBySRFString to run a full reopen. The activate and deactivate
        /// handlers below never overwrite Closed.
        /// </summary>
        internal virtual void OnHandleClose(ref ItemEvent pVal, out bool BubbleEvent)
        {
            m_FormState = UserDefinedFormState.UDFS_Closed;
            BubbleEvent = true;
        }
        internal virtual void OnHandleActive(ref ItemEvent pVal, out bool BubbleEvent)
        {
            if (m_FormState != UserDefinedFormState.UDFS_Closed)
            {
                m_FormState = UserDefinedFormState.UDFS_Activated;
            }
            BubbleEvent = true;
        }
        internal virtual void OnHandleDeactive(ref ItemEvent pVal, out bool BubbleEvent)
        {
            if (m_FormState != UserDefinedFormState.UDFS_Closed)
            {
                m_FormState = UserDefinedFormState.UDFS_Deactivated;
            }
            BubbleEvent = true;
        }

        internal virtual void OnHandleFormResize(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        internal virtual void OnHandleFormatSearchCompleted(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        internal virtual void OnHandleFormDataAdd(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        internal virtual void OnHandleFormDataUpdate(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        internal virtual void OnHandleFormDataLoad(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        internal virtual void OnHandleFormDataDelete(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        #endregion
    }
}
