/*
 * Plain data classes for table metadata handled by XmlSerializer: a main table with its object
 * type, name and table name, an array of child tables, and a list of field descriptors for each
 * table.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace UDOFormXmlGen
{
    public class B1TabDefMetaData
    {
        public B1MainTableMD MainTableMD;
        public B1ChildTableMD[] ChildTableMDs;

        public B1TabDefMetaData()
        {
        }
    }    

    public class B1MainTableMD
    { 
        /// <summary>
        /// XmlAttribute makes these fields serialize as attributes of the element rather than as
        /// child elements.
        /// </summary>
        [XmlAttribute]  
        public String ObjectType;
        [XmlAttribute]
        public String ObjectName;
        [XmlAttribute]  
        public String TableName;      

        /// <summary>
        /// Serialized as a child element that holds the field entries.
        /// </summary>
        public FieldMD[] FieldsMD;

        public B1MainTableMD()
        {            
        }
    }

    public class B1ChildTableMD
    {
        [XmlAttribute]
        public string ObjectType;
        [XmlAttribute]
        public string TableName;
        [XmlAttribute]
        public string ChildTableDescr;
        [XmlAttribute]
        public string SonName;

        public FieldMD[] FieldsMD;

        public B1ChildTableMD()
        {
        }
    }

    public class FieldMD
    {
          /// <summary>
          /// Every field property, numeric-looking ones such as Length and DBOrder included, is
          /// kept as a string attribute.
          /// </summary>
          [XmlAttribute]
          public string Description;
          [XmlAttribute]
          public string Name;
          [XmlAttribute]
          public string Length;
          [XmlAttribute]
          public string Type;
          [XmlAttribute]
          public string UIType;
          [XmlAttribute]
          public string Editable;
          [XmlAttribute]
          public string Visable;
          [XmlAttribute]
          public string DBOrder;
    }

}
