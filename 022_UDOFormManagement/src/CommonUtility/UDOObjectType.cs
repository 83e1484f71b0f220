/*
 * Defines the numeric UDO object-type constants passed as udoObjectType when forms are opened.
 */
namespace UDOFormManagement.CommonUtility
{
    public class UDOObjectType
    {
        internal const long udo_MasterData = 1;
        internal const long udo_Document = 3;
    }
}
