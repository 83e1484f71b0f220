/*
 * Namespace URIs for the format-definition schema and for XSLT extension functions.
 */
namespace BELLERIA.Runtime
{
    public class Constants
    {
        public const string the_namespace = "urn:SAPBusinessOne:schemas:formatdefinition";
        public const string the_extension_namespace = "urn:SAPBusinessOne:formatdefinition:extension";
    }
}
