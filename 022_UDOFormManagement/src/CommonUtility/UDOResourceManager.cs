/*
 * Holds the fixed strings the form framework shares: identity prefixes and lookup keys, the XML
 * list of UI languages, the trace log's layout texts and the failure messages. The class is
 * abstract and has only constants, so callers use the names directly and never need an instance.
 * Most failure texts end in ": " because they are passed as the text beside an exception's detail,
 * as B1Connection.Connect does with FailToConnect.
 */
namespace UDOFormManagement
{
    /// <summary>
    /// The framework's fixed strings: item and form identities, log texts and the language list.
    /// </summary>
    abstract class UDOResourceManager
    {
        /// <summary>
        /// Two names for the same empty string, so code may use either one.
        /// </summary>
        internal const string Empty = "";
        internal const string EmptyString = "";

        // Form type is the prefix and the object code; a form's uid is the prefix, the object type
        // and the form index.
        internal const string UDOFormTypePrefix = "UDO_FT_";
        internal const string UDOFormUIDPrefix = "UDO_F_";
        // The document number a document is found by, and the code a master-data record is found by.
        internal const string DocFindKeyUID = "DocNum";
        internal const string BrowerByUID = "Code";

        // The languages whose UI texts can be chosen; LanguageID is the client's language number.
        internal const string UDOTranslationConfig =
            "<UDOLanguagesTag><LanguageCollection>" +
            "<UDOLanguageTag LanguageID=\"1\" LanguageDescription=\"English\" LocaleString=\"en-US\" />" +
            "<UDOLanguageTag LanguageID=\"2\" LanguageDescription=\"German\" LocaleString=\"de-DE\" />" +
            "<UDOLanguageTag LanguageID=\"3\" LanguageDescription=\"French\" LocaleString=\"fr-FR\" />" +
            "<UDOLanguageTag LanguageID=\"4\" LanguageDescription=\"Chinese\" LocaleString=\"zh-CN\" />" +
            "</LanguageCollection></UDOLanguagesTag>";

        /// <summary>
        /// Layout texts of the trace log: a heading, a separator line, and prefixes that label the
        /// time and the issue.
        /// </summary>
        internal const string LogHeaderInfo = "UDO form management trace log";
        internal const string LogSpltLine = "------------------------------------------------------------";
        internal const string LogTimePrefix = "Time: ";
        internal const string LogIssuePrefix = "Issue: ";
        /// <summary>
        /// These three describe a failure of the logging itself, either in writing, in creating the
        /// file, or in showing the status-bar message.
        /// </summary>
        internal const string FailToWriteLog = "Failed to write the trace log: ";
        internal const string FailToCreateLogFile = "Failed to create the trace log file: ";
        internal const string FailToDisplayMessage = "Failed to show a message on the status bar: ";

        /// <summary>
        /// Texts for connecting and for opening, closing, creating and loading forms. Each is the
        /// lead-in, and the logged detail follows the ": ".
        /// </summary>
        internal const string FailToConnect = "Failed to connect to the client: ";
        internal const string FailToOpenUDOForm = "Failed to open the UDO form: ";
        internal const string FailToCloseForm = "Failed to close the UDO form: ";
        internal const string FailToCreateUDOForm = "Failed to create the UDO form: ";
        internal const string FailToLoadUIAPIForm = "Failed to load the form: ";
        internal const string FailInAfterLoad = "Failed to show the loaded form: ";
        /// <summary>
        /// Texts for the steps that bind a loaded form to the client: finding the form, setting its
        /// event filter and handlers, and handling item events and right clicks.
        /// </summary>
        internal const string FailToInitFormImp = "Failed to find the form in the client: ";
        internal const string FailToInitEventFilter = "Failed to set the event filter: ";
        internal const string FailToRegiserEventHandler = "Failed to register the event handlers: ";
        internal const string FailToProcessItemEvent = "Failed to handle an item event: ";
        internal const string FailToRightClick = "Failed to handle a right click: ";
        /// <summary>
        /// Texts for setting up data sources, matrices, folders and the OK and Cancel buttons of a
        /// form.
        /// </summary>
        internal const string FailToInitDataSource = "Failed to set up a data source: ";
        internal const string FailToInitDataSourceImp = "Failed to find a data source of the form: ";
        internal const string FailToInitMatrix = "Failed to set up a matrix: ";
        internal const string FailToInitTabControl = "Failed to set up a folder: ";
        internal const string FailToInitOKButton = "Failed to find the OK button: ";
        internal const string FailToInitCancelButton = "Failed to find the Cancel button: ";
        /// <summary>
        /// Texts for preparing a new record, finding a record, and reading or advancing the next
        /// document number.
        /// </summary>
        internal const string FailToInitData = "Failed to prepare a new record: ";
        internal const string FailToBrowserData = "Failed to find the record: ";
        internal const string FailToInitDocNum = "Failed to read the next document number: ";
        internal const string FailToHandleDocNum = "Failed to advance the document number: ";
        /// <summary>
        /// Unlike its neighbours this text has no ": " ending, so it reads as a complete message
        /// rather than a lead-in to a detail.
        /// </summary>
        internal const string InValidDocKeyInfo = "The added document's key is not valid";
        /// <summary>
        /// Setting the focus differs by object kind: documents use the document number, and master
        /// data uses the code.
        /// </summary>
        internal const string FailToSetFocusInDocument = "Failed to set the focus on the document number: ";
        internal const string FailToSetFocusInMasterData = "Failed to set the focus on the code: ";
        /// <summary>
        /// Texts for matrix cell and line actions: activating a cell, and adding lines by menu or
        /// keyboard or removing one.
        /// </summary>
        internal const string FailToActiveCell = "Failed to activate the cell: ";
        internal const string FailToAddLine = "Failed to add a line: ";
        internal const string FailToAutoAddLine = "Failed to add a line from the keyboard: ";
        internal const string FailToRemoveLine = "Failed to remove the line: ";
        /// <summary>
        /// Texts for enabling or disabling form items and menu entries as the form mode changes.
        /// </summary>
        internal const string FailToUpdateItemEditableStatus = "Failed to enable or disable an item: ";
        internal const string FailToUpdateMenuItemEditableStatus = "Failed to enable or disable a menu: ";
        /// <summary>
        /// A pair that brackets a form-data update, one for freezing the form before it and one for
        /// unfreezing it after.
        /// </summary>
        internal const string ErrInFormDataUpdateBefore = "Failed to freeze the form before the update: ";
        internal const string ErrInFormDataUpdateAfter = "Failed to unfreeze the form after the update: ";
    }
}
