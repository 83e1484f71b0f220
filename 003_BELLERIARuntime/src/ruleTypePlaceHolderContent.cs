using System;
using System.Xml;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace BELLERIA.Runtime
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "urn:SAPBusinessOne:schemas:formatdefinition")]
    public class ruleTypePlaceHolderContent
    {
        private System.Xml.XmlElement anyField;
        
        private string placeHolderIdField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement Any
        {
            get
            {
                return this.anyField;
            }
            set
            {
                this.anyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string placeHolderId
        {
            get
            {
                return this.placeHolderIdField;
            }
            set
            {
                this.placeHolderIdField = value;
            }
        }
    }
}
