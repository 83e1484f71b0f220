using System;
using System.Collections.Generic;
using UDOFormManagement.CommonUtility;
using UDOFormManagement.UDOExtensionPackage;

namespace UDOFormManagement.FormUtility
{
    /// <summary>
    /// The add-in's one manager: keeps the connection string the client gave and a form collection
    /// per user-defined object, and opens the object's forms through it.
    /// </summary>
    public class UDOFormManager
    {
        private static readonly UDOFormManager s_Instance = new UDOFormManager();
        private Dictionary<string, UDOFormCollection> m_Collections = new Dictionary<string, UDOFormCollection>();
        private string m_UDOConnectionStr;

        public static UDOFormManager Instance
        {
            get { return s_Instance; }
        }

        internal string UDOConnectionStr
        {
            get { return m_UDOConnectionStr; }
        }

        internal void Start(string connectionString)
        {
            m_UDOConnectionStr = connectionString;
            UDOLanguageHolder.Initialize();
        }

        internal void Stop()
        {
            foreach (UDOFormCollection collection in m_Collections.Values)
            {
                collection.DisposeAll();
            }
            m_Collections.Clear();
        }

        /// <summary>
        /// Opens a form of the object udoCode (its SRF's FormType is UDOFormTypePrefix + udoCode) of the
        /// UDOObjectType given; an empty queryKey opens a new record. packageXml, when given, is the
        /// object's extension package (UDOPackage as XML).
        /// </summary>
        public void OpenForm(string udoCode, string formSRF, string queryKey, long udoObjectType, string packageXml = null)
        {
            UDOFormCollection collection;
            if (!m_Collections.TryGetValue(udoCode, out collection))
            {
                collection = new UDOFormCollection(udoCode);
                collection.UDOLogger = UDOLogManager.GetLogger(UDOLogType.ULT_File, null);
                m_Collections.Add(udoCode, collection);
            }
            if (packageXml != null)
            {
                collection.Package = (UDOPackage)UDOFormXmlGen.DataExchangeManager.GetInstance().LoadFormString(typeof(UDOPackage), packageXml);
            }
            collection.OpenForm(formSRF, queryKey, udoObjectType);
        }
    }

    /// <summary>
    /// Makes the form object for a collection.
    /// </summary>
    internal class UDOFormInstanceActivator
    {
        private static readonly UDOFormInstanceActivator s_Instance = new UDOFormInstanceActivator();

        internal static UDOFormInstanceActivator Instance
        {
            get { return s_Instance; }
        }

        /// <summary>
        /// The package's FormClass from its assembly, else a master-data or document form by the
        /// object type; an unknown type throws. The form is handed the collection that holds it.
        /// </summary>
        internal UserDefinedFormBase CreateUDOForm(UDOFormCollection collection, long udoObjectType)
        {
            UserDefinedFormBase form;
            UDOPackage package = collection.Package;
            if (package != null && !String.IsNullOrEmpty(package.FormClass))
            {
                form = (UserDefinedFormBase)AppDomain.CurrentDomain.CreateInstanceFromAndUnwrap(package.ImplementationAssembly, package.FormClass);
                form.ImplementationAssembly = package.ImplementationAssembly;
            }
            else if (udoObjectType == UDOObjectType.udo_MasterData)
            {
                form = new UDOMasterDataForm();
            }
            else if (udoObjectType == UDOObjectType.udo_Document)
            {
                form = new UDODocumentForm();
            }
            else
            {
                throw new ArgumentException("Unknown UDO object type: " + udoObjectType);
            }
            form.CurrentDomain = AppDomain.CurrentDomain;
            UDOFormProxyBase proxy = form as UDOFormProxyBase;
            if (proxy != null)
            {
                proxy.FormContainer = collection;
                proxy.UDOTableType = udoObjectType;
            }
            return form;
        }
    }
}
