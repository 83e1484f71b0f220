/*
 * Holds the error codes used as exception messages; for example, Parameter.GetValidValue throws
 * ERR_Index_Out_Of_Bound for a bad index. Each code is "@" followed by a distinct number from 1 to
 * 17, so callers can match a message against these constants.
 */
namespace B1CRBridge
{
    public class Errors
    {
        public const string ERR_Crystal_Designer_Path_Fail = "@1";
        public const string ERR_Process_Creatation_Fail = "@2";
        public const string ERR_Token_DocKey = "@3";
        public const string ERR_Index_Out_Of_Bound = "@4";
        public const string ERR_Load_RPT_Fail = "@5";
        public const string ERR_Printer_Settings_Invalid = "@6";
        public const string ERR_Print_Fail = "@7";
        public const string ERR_DocType_Invalid = "@8";
        public const string ERR_Parameter_Type_Mismatch = "@9";
        public const string ERR_From_To_Both_NULL = "@10";
        public const string ERR_Multiple_Value_Not_Allowed = "@11";
        public const string ERR_XML_File_Not_Defined = "@12";
        public const string ERR_Company_DB_Not_Defined = "@13";
        public const string ERR_Batch_Parameter_String_Invalid = "@14";
        public const string ERR_AttachmentFolder_IsEmpty = "@15";
        public const string ERR_Archive_File_Fail = "@16";
        public const string ERR_Create_Archive_Folder_Fail = "@17";
        
        /// <summary>
        /// Instances hold no state, and the codes are read through the class name.
        /// </summary>
        public Errors()
        {
        }
    }
}
