using UDOFormManagement.FormUtility;
using UDOFormManagement.TranslationResource;
using SAPbouiCOM;
using UDOFormManagement.UDOActionEvent;

namespace UDOFormManagement.FormUtility
{
    /// <summary>
    /// The general UDO form,it provide the form management skills, as well as the command register capability.
    /// </summary>
    public class UDOFormProxy:UDOFormProxyBase
    {
        #region Constructor
        public UDOFormProxy()
        {
        }
        #endregion


        #region
        protected override void OnRegisterCommands()
        {
            // The base commands are registered first. The last argument is false on all four.
            base.OnRegisterCommands();
            RegisterCommand(BoFormItemTypes.it_MATRIX, BoEventTypes.et_ITEM_PRESSED, new ActiveCellCommand(), false);
            RegisterCommand(BoFormItemTypes.it_FOLDER, BoEventTypes.et_ITEM_PRESSED, new ChangeFormSettingCommand(), false);
            // Item "1" is the OK button, so its press triggers the reset after a successful add.
            RegisterCommand("1", BoEventTypes.et_ITEM_PRESSED, new HandleOKClickCommand(), false);
            RegisterCommand(BoFormItemTypes.it_MATRIX, BoEventTypes.et_KEY_DOWN, new ChangeLineCommand(), false);
        }
        #endregion
    }
}
