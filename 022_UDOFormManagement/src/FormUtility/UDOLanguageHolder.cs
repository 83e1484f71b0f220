/*
 * Loads a map from B1 language IDs to .NET cultures out of the XML translation config, and
 * switches the current thread's UI culture when the language changes. Initialize must run before
 * ChangeLanguage, which reads the map without creating it. Locale or config errors are written to
 * the file logger, and loading continues where it can.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using System.Threading;
using System.Windows.Forms;
using UDOFormManagement.CommonUtility;

using System.Xml;
using System.Xml.Serialization;

using System.Globalization;

namespace UDOFormManagement.FormUtility
{
    abstract class UDOLanguageHolder
    {
        static private Dictionary<int, CultureInfo> m_CultureMap;
        internal static void Initialize()
        {
            // A file logger with a null param, so entries go under USERPROFILE.
            IUDOLogger logger = UDOLogManager.GetLogger(UDOLogType.ULT_File, null); ;
            try
            {
                m_CultureMap = new Dictionary<int, CultureInfo>();
                UDOLanguagesTag LanguageHolder = (UDOLanguagesTag)UDOFormXmlGen.DataExchangeManager.GetInstance().LoadFormString(typeof(UDOLanguagesTag), UDOResourceManager.UDOTranslationConfig);
                foreach (UDOLanguageTag langTag in LanguageHolder.LanguageCollection)
                {
                    try
                    {
                        // A bad locale string or a duplicate language ID skips only that entry;
                        // the other languages still load.
                        m_CultureMap.Add(langTag.LanguageID,new CultureInfo(langTag.LocaleString));
                    }
                    catch (Exception exc)
                    {
                        if (logger != null)
                        {
                            logger.TraceError("Failed to initialize specified language", exc.ToString());
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                if (logger != null)
                {
                    logger.TraceError("Failed to initialize language collection", exc.ToString());
                }
            }
        }

        /// <summary>
        /// An unmapped language leaves the UI culture unchanged, and only the calling thread's UI
        /// culture is affected.
        /// </summary>
        internal static void ChangeLanguage(BoLanguages language)
        {
            CultureInfo culture = null;
            m_CultureMap.TryGetValue((int)language, out culture);
            if (culture != null)
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }
    }

    /// <summary>
    /// XML shape of the translation config: a LanguageCollection array of entries carrying
    /// LanguageID, LanguageDescription and LocaleString attributes.
    /// </summary>
    [XmlType("UDOLanguagesTag")]
    public class UDOLanguagesTag
    {
        [XmlArray]
        public UDOLanguageTag[] LanguageCollection;
    }

    [XmlType("UDOLanguageTag")]
    public class UDOLanguageTag
    {
        [XmlAttribute]
        public int LanguageID;
        [XmlAttribute]
        public string LanguageDescription;
        [XmlAttribute]
        public string LocaleString;
    }
}
