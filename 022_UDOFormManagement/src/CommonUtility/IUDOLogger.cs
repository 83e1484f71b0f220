namespace UDOFormManagement.CommonUtility
{
    /// <summary>
    /// Where the framework reports its errors: a text and the detail (usually the exception).
    /// </summary>
    interface IUDOLogger
    {
        void TraceError(string text, string detailInfo);
    }

    /// <summary>
    /// The loggers UDOLogManager makes: the status bar (with a file copy), a file, or a message box.
    /// </summary>
    enum UDOLogType
    {
        ULT_Console,
        ULT_File,
        ULT_MsgBox
    }
}
