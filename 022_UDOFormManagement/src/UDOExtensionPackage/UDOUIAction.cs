/*
 * Describes one UI action read from XML attributes: its name, parameter, bound item and event, an
 * ignore flag and the implementing assembly, plus an AppDomain reference held only at runtime.
 */
using System;
using System.Xml.Serialization;
using UDOFormManagement.FormUtility;

namespace UDOFormManagement.UDOExtensionPackage
{
    [Serializable]
    public class UDOUIAction
    {
        [XmlAttribute]
        public string ActionName;

        [XmlAttribute]
        public string ParamName;

        
        [XmlAttribute]
        public string BindingUid;


        [XmlAttribute]
        public int BindingEvent;


        [XmlAttribute]
        public bool IsIgnoreAction;

        [XmlAttribute]
        public string ImplementationAssembly;


        /// <summary>
        /// Not public, so XmlSerializer neither reads nor writes it.
        /// </summary>
        internal AppDomain m_ActivedDomain;
    }
}
