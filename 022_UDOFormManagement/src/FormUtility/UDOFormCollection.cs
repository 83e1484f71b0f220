/*
 * Manages a pool of form instances for one collection ID. Open forms are kept by UID, and closed
 * forms wait in a queue for reuse. OpenForm reuses a queued form when the SRF matches the current
 * template; otherwise it clears the pool and creates a new form. The first creation connects to B1
 * and installs the event filter and hooks. B1 item, right-click, menu and form-data events are
 * then routed to the matching open form.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using UDOFormManagement.CommonUtility;

namespace UDOFormManagement.FormUtility
{
    partial class UDOFormCollection
    {
        /// <summary>
        /// Appended to UDOFormTypePrefix to build the form type that the event filters match.
        /// </summary>
        private string m_CollectionID;
        /// <summary>
        /// Closed forms kept for reuse; OpenForm dequeues from here instead of creating a form when
        /// the SRF is unchanged.
        /// </summary>
        private Queue<UserDefinedFormBase> m_OpenWaitList;
        /// <summary>
        /// Open forms keyed by FormUID; the event handlers find their target here, so a form that
        /// is not in this map gets no events.
        /// </summary>
        private Dictionary<string, UserDefinedFormBase> m_OpenedList;

        /// <summary>
        /// Incremented before assignment, so the first form gets index 1; reset to 0 only by
        /// DisposeAll.
        /// </summary>
        private long m_FormCount;

        private IUDOLogger m_UDOLogger;

        #region ---B1 Form Manager---
        /// <summary>
        /// Null until the first successful connection in OpenNewForm, which installs the event
        /// filter and hooks at that point.
        /// </summary>
        private Application m_app;
        #endregion


        internal UDOFormCollection(string collectionID)
        {

            m_CollectionID = collectionID;

            m_OpenWaitList = new Queue<UserDefinedFormBase>();
            m_OpenedList = new Dictionary<string, UserDefinedFormBase>();

            m_FormCount = 0;
        }

        /// <summary>
        /// The first call adopts formSRF as the template. Example: with template A and one queued
        /// form, OpenForm(A, k) reopens that form on key k, while OpenForm(B, k) drops every queued
        /// and open form and builds a new form from B. With an empty queue a new form is always
        /// created, after clearing first if the SRF differs.
        /// </summary>
        internal void OpenForm(string formSRF,string queryKey, long udoObjectType)
        {
            if (m_SrfTemplate == null)
            {
                m_SrfTemplate = formSRF;
            }
            if (m_OpenWaitList.Count > 0)
            {
                if (formSRF != m_SrfTemplate)
                {
                    ClearCollection();
                    OpenNewForm(formSRF, queryKey, udoObjectType);
                    // ClearCollection has just reset the template to null, so it is set again
                    // here.
                    m_SrfTemplate = formSRF;
                }
                else
                {
                    UserDefinedFormBase form = m_OpenWaitList.Dequeue();
                    // On failure the dequeued form is dropped rather than returned to the queue,
                    // and any open entry under its UID is removed.
                    try
                    {
                        form.OpenExistInstance(queryKey);
                        m_OpenedList.Add(form.FormUID, form);
                    }
                    catch (Exception exc)
                    {
                        m_OpenedList.Remove(form.FormUID);
                        DisposeForm(form);
                        if (m_UDOLogger != null)
                        {
                            m_UDOLogger.TraceError(UDOResourceManager.FailToOpenUDOForm, exc.ToString());
                        }
                    }
                }
            }
            else
            {
                if (formSRF != m_SrfTemplate)
                {
                    ClearCollection();
                    // Must follow ClearCollection, which resets the template to null.
                    m_SrfTemplate = formSRF;
                }
                OpenNewForm(formSRF, queryKey, udoObjectType);
            }
        }
        

        /// <summary>
        /// Moves a form from the open map to the reuse queue, so a later OpenForm with the same SRF
        /// can reopen it. Removing an unknown UID does nothing, so such a form is still queued.
        /// </summary>
        internal void CloseForm(UserDefinedFormBase form)
        {
            try
            {
                m_OpenedList.Remove(form.FormUID);
                m_OpenWaitList.Enqueue(form);
            }
            catch(Exception exc)
            {
                if (m_UDOLogger != null)
                {
                    m_UDOLogger.TraceError(UDOResourceManager.FailToCloseForm, exc.ToString());
                }
            }
        }
        /// <summary>
        /// Connects to B1 on first use with the manager's stored connection string. If the
        /// connection fails, m_app stays null, no form is created, and the next call tries to
        /// connect again.
        /// </summary>
        private void OpenNewForm(string formSRF, string queryKey, long udoObjectType)
        {
            if (m_app == null)
            {
                B1Connection b1Cn = new B1Connection();
                b1Cn.Logger = m_UDOLogger;
                if (b1Cn.Connect(UDOFormManager.Instance.UDOConnectionStr))
                {
                    m_app = b1Cn.B1Application;
                    // The filter is set before the hooks, and both run only once because later
                    // calls find m_app already set.
                    this.OnInitEventFilter();
                    this.OnHookEvent();
                }
            }
            if (m_app != null)
            {
                try
                {
                    // The activator picks the concrete form class from udoObjectType and ties it
                    // to this collection.
                    UserDefinedFormBase form = UDOFormInstanceActivator.Instance.CreateUDOForm(this, udoObjectType);
                    form.Initialize(m_app, m_Package);
                    // The index is assigned before the SRF is loaded, so a load that throws still
                    // advances the count.
                    form.FormIndex = ++m_FormCount;
                    form.OpenBySRFString(formSRF, queryKey);
                    // Only a form that opened without throwing is registered to receive events.
                    m_OpenedList.Add(form.FormUID, form);
                }
                catch(Exception exc)
                {
                    if (m_UDOLogger != null)
                    {
                        m_UDOLogger.TraceError(UDOResourceManager.FailToOpenUDOForm, exc.ToString());
                    }
                }
            }
        }

        internal void DisposeForm(UserDefinedFormBase formBase)
        {
        }

        /// <summary>
        /// Clears both lists, resets the counter so numbering restarts at 1, and unhooks the B1
        /// events.
        /// </summary>
        internal void DisposeAll()
        {
            ClearCollection();

            m_FormCount = 0;
            this.UnHookEvent();
        }
        /// <summary>
        /// Calls DisposeForm on every queued and open form, empties both lists and resets the
        /// template, so the next OpenForm adopts its SRF.
        /// </summary>
        internal void ClearCollection()
        {

            foreach (UserDefinedFormBase form in m_OpenWaitList)
            {
                DisposeForm(form);
            }
            m_OpenWaitList.Clear();
            foreach (UserDefinedFormBase form in m_OpenedList.Values)
            {
                DisposeForm(form);
            }
            m_OpenedList.Clear();
            m_SrfTemplate = null;
        }

        #region --- EventFilter ---

        /// <summary>
        /// Event types registered in the filter; filled once by the static constructor and shared
        /// by every collection.
        /// </summary>
        private static int[] m_EventFilterFlag;
        
        
        static UDOFormCollection()
        {
            // The size must equal the number of assignments below (33). One more entry would throw
            // IndexOutOfRangeException, and an unused slot would register event type 0.
            m_EventFilterFlag = new int[33];
            int i = 0;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_ITEM_PRESSED;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_KEY_DOWN;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_GOT_FOCUS;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_LOST_FOCUS;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_COMBO_SELECT;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_CLICK;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_DOUBLE_CLICK;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_MATRIX_LINK_PRESSED;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_MATRIX_COLLAPSE_PRESSED;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_VALIDATE;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_MATRIX_LOAD;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_DATASOURCE_LOAD;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_FORM_LOAD;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_FORM_UNLOAD;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_FORM_CLOSE;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_FORM_RESIZE;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_FORM_KEY_DOWN;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_FORM_MENU_HILIGHT;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_PRINT;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_PRINT_DATA;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_EDIT_REPORT;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_CHOOSE_FROM_LIST;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_RIGHT_CLICK;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_MENU_CLICK;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_FORM_DATA_ADD;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_FORM_DATA_UPDATE;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_FORM_DATA_DELETE;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_FORM_DATA_LOAD;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_PICKER_CLICKED;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_GRID_SORT;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_FORM_ACTIVATE;
            m_EventFilterFlag[i++] = (int)BoEventTypes.et_FORM_DEACTIVATE;
            m_EventFilterFlag[i++] = 59;
            
        }
        /// <summary>
        /// The SRF the pooled forms were built from; null after ClearCollection until the next
        /// OpenForm sets it.
        /// </summary>
        private string m_SrfTemplate;

        /// <summary>
        /// Registers each listed event type for the form type prefix plus collection ID, then
        /// applies the whole set with SetFilter. Needs m_app set, and reports errors through the
        /// UDOLogger property.
        /// </summary>
        private void OnInitEventFilter()
        {
            string sampSRF = UDOResourceManager.UDOFormTypePrefix + m_CollectionID;
            EventFilters filters = new EventFiltersClass();
            try
            {
                EventFilter filter = null;
                
                foreach (int flag in m_EventFilterFlag)
                {
                    filter = filters.Add((BoEventTypes)flag);
                    filter.AddEx(sampSRF);
                }

                
                if (filters != null)
                {
                    m_app.SetFilter(filters);
                }
            }
            catch(Exception exc)
            {
                UDOLogger.TraceError(UDOResourceManager.FailToInitEventFilter, exc.ToString());
            }
        }
        #endregion

        #region --- Event Hook up for B1 Form Manager ---
        /// <summary>
        /// Each handler first sets BubbleEvent to true, so B1 goes on with normal processing when
        /// the UID is not an open form here, unless the form's own handler sets it otherwise.
        /// </summary>
        private void m_app_ItemEvent(string FormUID, ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            try
            {
                UserDefinedFormBase form = null;
                // Events for UIDs missing from the open map, including forms waiting in the reuse
                // queue, are ignored.
                if (m_OpenedList.TryGetValue(FormUID, out form))
                {
                    if (form != null)
                    {
                        form.OnHandleItemEvent(ref pVal, out BubbleEvent);
                    }
                }

            }
            catch (Exception exc)
            {
                UDOLogger.TraceError(UDOResourceManager.FailToProcessItemEvent, exc.ToString());
            }
        }
        private void m_app_RightClickEvent(ref ContextMenuInfo eventInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
            try
            {
                UserDefinedFormBase form = null;
                if (m_OpenedList.TryGetValue(eventInfo.FormUID, out form))
                {
                    if (form != null)
                    {
                        form.OnHandleRightClickEvent(ref eventInfo, out BubbleEvent);
                    }
                }

            }
            catch (Exception exc)
            {
                UDOLogger.TraceError(UDOResourceManager.FailToRightClick, exc.ToString());
            }
        }

        private void m_app_MenuEvent(ref MenuEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            try
            {

                // Menu events carry no form UID, so only the active open form handles them.
                string activeUID = m_app.Forms.ActiveForm.UniqueID;
                // If the active form is not one of this collection's open forms, no handler runs
                // and BubbleEvent stays true.
                foreach (UserDefinedFormBase form in m_OpenedList.Values)
                {
                    if (form != null && form.FormUID == activeUID)
                    {
                        form.OnHandleMenuEvent(ref pVal, out BubbleEvent);
                    }
                }
            }
            catch (Exception exc)
            {
                UDOLogger.TraceError("Error in MenuEvent: ", exc.ToString());

            }
        }

        /// <summary>
        /// Routes data notifications to the open form whose UID is carried in BusinessObjectInfo.
        /// </summary>
        private void m_app_FormDataEvent(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
            try
            {
                UserDefinedFormBase form = null;
                if (m_OpenedList.TryGetValue(BusinessObjectInfo.FormUID, out form))
                {
                    if (form != null)
                    {
                        form.OnHandleFormDataEvent(ref BusinessObjectInfo, out BubbleEvent);
                    }
                }
            }
            catch (Exception exc)
            {
                UDOLogger.TraceError("Error in FormDataEvent: ", exc.ToString());
            }
        }
        #endregion

        #region --- Logging Support ---
        /// <summary>
        /// The open and close paths skip logging when this is null. The same logger is also handed
        /// to the B1Connection created in OpenNewForm.
        /// </summary>
        internal CommonUtility.IUDOLogger UDOLogger
        {
            set
            {
                m_UDOLogger = value;
            }
            get
            {
                return m_UDOLogger;
            }
        }
        #endregion


    }
}
