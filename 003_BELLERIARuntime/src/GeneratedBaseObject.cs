namespace BELLERIA.Runtime {
    using System;
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:SAPBusinessOne:schemas:formatdefinition")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:SAPBusinessOne:schemas:formatdefinition", IsNullable=false)]
    public class FormatDefinition {
        
        private FormatDefinitionProperty[] propertyField;
        
        private flowType flowField;
        
        private projectType projectField;
        
        private FormatDefinitionCategory categoryField;
        
        private string versionField;
        
        private string schema_versionField;
        
        private string sbo_versionField;
        
        private string nameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("property")]
        public FormatDefinitionProperty[] property {
            get {
                return this.propertyField;
            }
            set {
                this.propertyField = value;
            }
        }
        
        /// <remarks/>
        public flowType flow {
            get {
                return this.flowField;
            }
            set {
                this.flowField = value;
            }
        }
        
        /// <remarks/>
        public projectType project {
            get {
                return this.projectField;
            }
            set {
                this.projectField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public FormatDefinitionCategory category {
            get {
                return this.categoryField;
            }
            set {
                this.categoryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string schema_version {
            get {
                return this.schema_versionField;
            }
            set {
                this.schema_versionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sbo_version {
            get {
                return this.sbo_versionField;
            }
            set {
                this.sbo_versionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class complexPropertyType : System.Xml.Serialization.IXmlSerializable {

        private string nameField;
        
        private complexPropertyTypeType typeField;
        
        private complexPropertyTypeEncoding encodingField;

        private string innerText;

        public string InnerText
        {
            get
            {
                return innerText;
            }

            set
            {
                this.innerText = value;
            }
        }

        public complexPropertyType() {
            this.typeField = complexPropertyTypeType.@string;
            this.encodingField = complexPropertyTypeEncoding.utf8;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(complexPropertyTypeType.@string)]
        public complexPropertyTypeType type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(complexPropertyTypeEncoding.utf8)]
        public complexPropertyTypeEncoding encoding {
            get {
                return this.encodingField;
            }
            set {
                this.encodingField = value;
            }
        }

        #region IXmlSerializable Members

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {

            try
            {
                this.name = reader.GetAttribute(PropertyNames.name);
                string strValue = null;

                if ((strValue = reader.GetAttribute(PropertyNames.encoding)) != null)
                {
                    this.encoding = (complexPropertyTypeEncoding)Enum.Parse(typeof(complexPropertyTypeEncoding), strValue);
                }

                if ((strValue = reader.GetAttribute(PropertyNames.type)) != null)
                {
                    this.type = (complexPropertyTypeType)Enum.Parse(typeof(complexPropertyTypeType), strValue);
                }

                // reads the raw content

                innerText = reader.ReadInnerXml();
            }
            catch (Exception ex)
            {
                throw ex;
            }

        
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteAttributeString(PropertyNames.name, name);
           
            if (this.type != complexPropertyTypeType.@string)
            {
                writer.WriteAttributeString(PropertyNames.type, type.ToString());
            }

            if (this.encoding != complexPropertyTypeEncoding.utf8)
            {
                writer.WriteAttributeString(PropertyNames.encoding, encoding.ToString());
            }

            if (this.innerText != null)
            {
                // dump raw content

                writer.WriteRaw(innerText.ToString());
            }
        }

        #endregion
    }


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FormatDefinitionProperty : complexPropertyType { }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:SAPBusinessOne:schemas:formatdefinition")]
    public class projectType {
        
        private System.Xml.XmlElement[] anyField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any {
            get {
                return this.anyField;
            }
            set {
                this.anyField = value;
            }
        }
    }
}
