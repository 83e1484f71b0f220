using System;

namespace BELLERIA.Runtime
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:DalneVel:schemas:formatdefinition")]
    public enum FormatDefinitionCategory
    {
        Menu,
        
        /// <remarks/>
        BSP,
        
        /// <remarks/>
        GENERAL,
        
        /// <remarks/>
        Payment,
        
        /// <remarks/>
        Predefined,
    }
}
