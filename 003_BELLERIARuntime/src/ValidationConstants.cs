/*
 * Element and attribute names for the validation rule XML, which uses its own namespace, apart
 * from the format-definition namespace.
 */
namespace BELLERIA.Runtime
{
    public class ValidationConstants
    {
        public const string Namespace = "urn:SAPBusinessOne:schemas:validation";

        public const string DocumentElement = "validation";        
        public const string DocumentVersionAttribute = "version";

        public const string GroupElement = "group";        
        public const string GroupNameAttribute = "name";
        
        public const string ConstraintsElement = "constraints";        
        public const string ConstraintsContextAttribute = "context";

        public const string NamespaceElement = "namespace";
        public const string NamespacePrefixAttribute = "prefix";
        public const string NamespaceValueAttribute = "value";

        public const string ConstraintElement = "constraint";
        public const string ConstraintMessageAttribute = "message";
        public const string ConstraintExpressionAttribute = "expression";
        public const string ConstraintNameAttribute = "name";
        public const string ConstraintSeverityAttribute = "severity";

        /// <summary>
        /// Absolute path that selects every Message element under a root Messages element.
        /// </summary>
        public const string MessagePath = "/Messages/Message";
        public const string ValitionMessageContent = "Content";
        public const string ValitionMessageData = "Data";
    }
}
