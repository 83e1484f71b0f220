namespace UDOFormManagement.FormUtility
{
    /// <summary>
    /// Where a form is in its life: made, handlers registered, shown and active, behind another form,
    /// or closed (and waiting to be reused).
    /// </summary>
    enum UserDefinedFormState
    {
        UDFS_Initlizing,
        UDFS_EventRegistered,
        UDFS_Activated,
        UDFS_Deactivated,
        UDFS_Closed
    }

    /// <summary>
    /// The index into a form menu item's enabled flags.
    /// </summary>
    enum UDOFormItemStatus
    {
        UDOFormStatus_UDF_VIEW = 0,
        UDOFormStatus_UDF_ADD_FIND = 1
    }

    /// <summary>
    /// Applies a form mode to the items it watches.
    /// </summary>
    interface IUIStatusMonitor
    {
        void ApplyStatus(int formMode);
    }
}

namespace UDOFormManagement.UDOActionEvent
{
    /// <summary>
    /// Which context menu a right click shows; the value is the UDOFormItemStatus the line menus take:
    /// outside a matrix cell they are disabled, on a cell enabled.
    /// </summary>
    enum UDOMenuActionType
    {
        UNIFIED_RIGHT_MENU = 0,
        ADDITIONAL_RIGHT_MENU = 1
    }
}
