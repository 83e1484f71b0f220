using System;
using System.IO;
using System.Xml.Serialization;

namespace UDOFormXmlGen
{
    /// <summary>
    /// Reads the framework's XML settings (languages, extension packages) into their classes.
    /// </summary>
    public class DataExchangeManager
    {
        private static readonly DataExchangeManager s_Instance = new DataExchangeManager();

        public static DataExchangeManager GetInstance()
        {
            return s_Instance;
        }

        /// <summary>
        /// Deserializes the XML text as the given type; malformed XML throws.
        /// </summary>
        public object LoadFormString(Type type, string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }
    }
}
