using UDOFormManagement.FormUtility;
using SAPbouiCOM;
using UDOFormManagement.CommonUtility;
using UDOFormManagement.UDOExtensionPackage;

namespace UDOFormManagement.UDOCommandUtility {
  /// <summary>
  /// Represent a object whoes type derive from UserDefinedFormBase is appropriated
  /// to supporting our internal syntax.:)
  /// </summary>
  public abstract class UDOCommandFormBase : UserDefinedFormBase {
    #region private member def

    private UDOUICommandDispatcher m_CommandDispatcher;

    #endregion

    #region Constructor

    public UDOCommandFormBase() {
    }
    #endregion

    #region public member def

    internal UDOUICommandDispatcher CommandDispatcher {
      get { return m_CommandDispatcher; }
      set { m_CommandDispatcher = value; }
    }
    #endregion

    #region public member override def

    /// <summary>
    /// IN: b1app: the global application object
    /// </summary>
    internal override void Initialize(Application b1app, UDOPackage package) {
      base.Initialize(b1app, package);
      // The dispatcher is created before OnRegisterCommands runs, so derived classes can register
      // commands from there; configured commands are added afterwards.
      CommandDispatcher = new UDOUICommandDispatcher();
      //register command
      OnRegisterCommands();

      //second, get ontheflys command from Config file
      if (package != null) {
        CommandDispatcher.RegisterCmdsFromConfig(package.Actions);
      }

    }
    #endregion

    #region Protected member override def
    protected virtual void OnRegisterCommands() {

    }

    protected void RegisterCommand(string sourceUID,
                                 BoEventTypes eventType,
                                 IUDOUICommand command,
                                 bool allowMultiple) {
      // The checks below keep calls made before Initialize from failing; those commands are simply
      // not registered.
      if (CommandDispatcher != null) {
        CommandDispatcher
         .RegisterCmd(sourceUID, eventType, command, allowMultiple);
      }
    }
    protected void RegisterCommand(BoFormItemTypes uiType,
                               BoEventTypes eventType,
                               IUDOUICommand command,
                               bool allowMultiple) {
      if (CommandDispatcher != null) {
        CommandDispatcher
            .RegisterCmd(uiType, eventType, command, allowMultiple);
      }
    }
    #endregion

    #region internal member override def
    internal override void OnHandleItemEvent(ref ItemEvent pVal,
                                            out bool BubbleEvent) {
      //we first perform default action defined in base class
      //then we detach our concrete command
      base.OnHandleItemEvent(ref pVal, out BubbleEvent);

      //if the EventType == OnHandleActive|OnHandleDeactive then we will nerver known which
      //concrete form are act wanted, so we'il donothing
      if (CommandDispatcher != null
         && pVal.EventType != BoEventTypes.et_FORM_ACTIVATE
         && pVal.EventType != BoEventTypes.et_FORM_DEACTIVATE) {
        // The dispatcher's result replaces the base handler's BubbleEvent, so a base handler's
        // veto can be overridden here. Activate and deactivate events skip the dispatcher, so the
        // base value stands for them.
        BubbleEvent = CommandDispatcher.InvokeItemCommand(this, ref pVal);
      }
    }
    #endregion
  }
}
