using System;
using SAPbouiCOM;
using UDOFormManagement.UDOCommandUtility;
using UDOFormManagement.TranslationResource;

namespace UDOFormManagement.FormUtility
{
    /// <summary>
    /// Active the selected cell of the matrix.
    /// </summary>
    public class ActiveCellCommand:UDOItemCommandBase
    {
         #region
        public override bool Invoke()
        {
            base.Invoke();
            // Runs only before the press, on a real column and on a data row above the header,
            // which is row 0.
            if (EventArgs.BeforeAction && EventArgs.ColUID != "-1" && EventArgs.Row > 0)
            {
                // This throws if the parent form is not a UDOFormProxy.
                UDOFormProxy form = this.EventSource.ParentForm as UDOFormProxy;
                try
                {
                    form.ActivateCell(EventArgs);
                }
                catch (Exception e)
                {
                    form.UsedLogger.TraceError(UDOResourceManager.FailToActiveCell, e.ToString());
                    throw;
                }
            }
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Handle the event of fire by the Ok button 
    /// </summary>
    public class HandleOKClickCommand : UDOItemCommandBase
    {
        #region
        public override bool Invoke()
        {
            base.Invoke();
            if (!EventArgs.BeforeAction)
            {
                UDOFormProxy form = this.EventSource.ParentForm as UDOFormProxy;
                // The first matrix lines are added only after a successful add that leaves the
                // form in add mode. The flag is then cleared so the next OK press does not add
                // them again.
                if (form.IsAddOperationSuccess && (form.FormImp.Mode == BoFormMode.fm_ADD_MODE))
                {
                    form.AddFirstLineToAllMatrix();
                    form.IsAddOperationSuccess = false;
                    form.OnSetAddOrFindFocus();
                }
             }
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Change the form's settings when other functional pane is selected
    /// </summary>
    public class ChangeFormSettingCommand : UDOItemCommandBase
    {
        #region
        /// <summary>
        /// Change the form settings when different matrix is selected 
        /// </summary>
        public override bool Invoke()
        {
            base.Invoke();
            // The command runs after the press, once the pane level has changed, so the settings
            // pick up the new matrix.
            if (!EventArgs.BeforeAction)
            {
                UDOFormProxy form = this.EventSource.ParentForm as UDOFormProxy;
                form.DynamicChangeFormSetting();
            }
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Auto add a line when the key with code 33 is pressed in an editable column
    /// </summary>
    public class ChangeLineCommand : UDOItemCommandBase
    {
        #region
        /// <summary>
        /// Support pressing the key with code 33 to add new line
        /// </summary>
        public override bool Invoke()
        {
            bool retVal = true;
            base.Invoke();
            // Only keystrokes with char code 33 in a column of the active matrix add a line. It
            // returns false when a line is added, so the keystroke is used up.
            if (EventArgs.BeforeAction && EventArgs.CharPressed == 33 && EventArgs.ColUID != "")
            {
                UDOFormProxy form = this.EventSource.ParentForm as UDOFormProxy;
                if (form.ActiveMatrix.Columns.Item(EventArgs.ColUID).Editable)
                {
                    form.AddNewLine();
                    retVal = false;
                }
            }
            return retVal;
        }
        #endregion
    }
}
