/*
 * String codes used as exception messages; FlowManager throws FlowRunTimeException with
 * ERR_Invalid_Format_File or ERR_Schema_Higher_Than_Runtime, so callers can compare a caught
 * message against these constants.
 */
namespace BELLERIA.Runtime {
    public class Errors {
        public const string ERR_Invalid_Format_File = "@1";
        public const string ERR_Process_Validator = "@2";
        public const string ERR_Executing_MappingInstance = "@3";
        public const string ERR_Rule_Type_Version_Wrong = "@4";
        public const string ERR_Xml_Schema_Validation_Fail = "@5";
        public const string ERR_File_IO_Error = "@6";
        public const string ERR_Out_Of_Memory_Error = "@7";
        public const string ERR_Invalid_Input_Data = "@8";
        public const string ERR_User_Function_Error = "@9";
        public const string ERR_Empty_Output_Data = "@10";
        public const string ERR_Schema_Higher_Than_Runtime = "@11";
    }
}
