using System;

namespace UDOFormManagement.UDOCommandUtility
{
    /// <summary>
    /// Item operation UDOCommandBase, which implement the IUDOItemCommand interface
    /// </summary>
    public abstract class UDOItemCommandBase:IUDOItemCommand, IUDOUICommand
    {
        #region Members
        /// <summary>
        /// The command base holds the item, the event and the parameter of a single dispatch; these
        /// are set by whoever calls the command.
        /// </summary>
        private FormUtility.UiApiItemProxy m_eventSource;
        private SAPbouiCOM.ItemEvent m_eventArgs;
        private object m_commandParam;
        #endregion

        #region IUDOItemCommand members
       /// <summary>
        /// Get or set the event source.
        /// </summary>
        public FormUtility.UiApiItemProxy EventSource
        {
          get { return m_eventSource; }
          set { m_eventSource = value; }
        }

       /// <summary>
        /// Get or set the event args.
        /// </summary>
        public SAPbouiCOM.ItemEvent EventArgs
        {
           get { return m_eventArgs; }
           set { m_eventArgs = value; }
        }

        /// <summary>
        /// Get or set the command parameter
        /// </summary>
        public object CommandParam
        {
            get { return m_commandParam; }
            set { m_commandParam = value; }
        }



        /// <summary>
        /// This method is optional, You can override this method to support your own operation before invoke the command.
        /// </summary>
        public virtual bool Invoke()
        {
            return true;
        }
        #endregion
    }
}
