using System;

namespace BELLERIA.Runtime
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:DalneVel:schemas:formatdefinition")]
    public enum inputTypeType {
    
        crystal,
        /// <remarks/>
        XML,
        
        /// <remarks/>
        txt,
        
        /// <remarks/>
        csv,
    }
}
