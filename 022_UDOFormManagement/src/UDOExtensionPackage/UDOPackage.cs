using System;
using System.Xml.Serialization;
using UDOFormManagement.UDOActionEvent;

namespace UDOFormManagement.UDOExtensionPackage
{
    /// <summary>
    /// Describes an extension package: its implementing assembly, log path, form class and actions.
    /// </summary>
    [Serializable]
    public class UDOPackage
    {
        /// <summary>
        /// These are serialized as XML attributes.
        /// </summary>
        [XmlAttribute]
        public string ImplementationAssembly;
        [XmlAttribute]
        public string LogPath;

        public string FormClass;

        /// <summary>
        /// Actions are serialized as an XML array of elements.
        /// </summary>
        [XmlArray]
        public UDOUIAction[] Actions;

        public UDOPackage()
        {
        }
    }
}
