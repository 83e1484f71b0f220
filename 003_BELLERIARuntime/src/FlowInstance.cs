/*
 * Wraps one deserialized format definition as a runnable flow. The two-argument constructor, which
 * FlowManager calls, takes the FormatDefinition and the PackageHelper that unpacked it, and builds
 * one MappingInstance per mapping in definition order. COM callers then read the mappings, read
 * named properties through GetProperty, and finally call Clean, which cleans each mapping and
 * forces a garbage collection. Execution state and the current mapping and input have internal
 * setters, so only code in this assembly changes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BELLERIA.Data.VendorDTR;
using BELLERIA.Data.Adapter;
using BELLERIA.Data;

namespace BELLERIA.Runtime
{
    /// <summary>
    /// Instance of EFM Flow
    /// </summary>
    [Guid("A2301DF7-7621-41f9-AAEE-57CB1F8C8489")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class FlowInstance : IFlowInstance
    {
        /// <summary>
        /// The whole deserialized definition; its name, version, category and property list feed
        /// GetProperty, and its flow part is cached in flowDefinition.
        /// </summary>
        internal FormatDefinition formatDefinition; //definition of the flow
        private flowType flowDefinition; //definition of the flow
        private mappingType currentExecutedMapping;
        private inputType currentExecutedInput;
        private FlowExecutionState state;
        /// <summary>
        /// Stays null unless the two-argument constructor runs, which fills it with one entry per
        /// mapping.
        /// </summary>
        private List<MappingInstance> mappings = null;
        /// <summary>
        /// FlowManager passes null here for legacy BFP input, so Helper can be null.
        /// </summary>
        private PackageHelper helper = null;

        /// <summary>
        /// Defaults to true.
        /// </summary>
        private Boolean bAutoRun = true;

        public Boolean AutoRun
        {
            get { return bAutoRun; }
            set { bAutoRun = value; }
        }

        public FlowExecutionState State
        {
            get { return state; }
            internal set { state = value; }
        }

        //mapping which is being executed
        public mappingType CurrentExecutedMapping
        {
            get { return currentExecutedMapping; }
            internal set { currentExecutedMapping = value; }
        }

        public inputType CurrentExecutedInput
        {
            get { return currentExecutedInput; }
            internal set { currentExecutedInput = value; }
        }

        public IEnumerable<MappingInstance> MappingInstances
        {
            get { return mappings; }
        }

        public PackageHelper Helper
        {
            get { return helper; }
        }

        /// <summary>
        /// Leaves mappings, helper and both definitions null.
        /// </summary>
        public FlowInstance()
        {
        }

        public FlowInstance(FormatDefinition fd, PackageHelper helper)
        {
            // fd must be non-null and carry a flow with a mapping array; this log call already
            // reads fd.name and fd.category.
            LoggerHelper.GetLogger().Info("FlowInstance created: Name={0}, Category={1}, Version={2}", fd.name, fd.category.ToString(), fd.version);

            formatDefinition = fd;
            flowDefinition = fd.flow;
            this.helper = helper;
            // Capacity matches the mapping count; each MappingInstance receives this instance and
            // its mappingType, so the list keeps definition order.
            mappings = new List<MappingInstance>(flowDefinition.mapping.Length);
            foreach (mappingType m in flowDefinition.mapping)
            {
                MappingInstance mi = new MappingInstance(this, m);
                mappings.Add(mi);
            }
        }

        #region IFlowInstance Interface Implementation
        /// <summary>
        /// ToArray returns a copy, marshalled to COM as a SAFEARRAY of IUnknown, so changes to the
        /// array leave the internal list untouched.
        /// </summary>
        [ComVisible(true)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType =
                   VarEnum.VT_UNKNOWN, SafeArrayUserDefinedSubType = typeof(MappingInstance))]
        public MappingInstance[] GetMappingInstances()
        {
            return mappings.ToArray();
        }

        [ComVisible(true)]
        public void Clean()
        {
            LoggerHelper.GetLogger().Info("Calling FlowInstance.Clean() for format name = {0}", formatDefinition.name);
            foreach (MappingInstance mi in this.mappings)
            {
                mi.Clean();
            }

            // Forces a blocking collection once every mapping has been cleaned.
            System.GC.Collect();
        }

        [ComVisible(true)]
        public string GetProperty(string name)
        {
            // Lookup order: countries, description and SBOVersions come from the property list for
            // every category, menu, module and ShowWelcomePage only for Menu formats, type only
            // for Predefined, and BSP and Payment add none. Other names fall through to the fixed
            // header fields, e.g. "menu" on a BSP format matches nothing, logs a warning and
            // returns null, while "name" returns formatDefinition.name for any category.
            if (name.Equals("countries")
                || name.Equals("description")
                || name.Equals("SBOVersions"))
            {
                // Returns null here, without falling through, when the property list lacks this
                // name.
                return GetPropertyByName(name);
            }
            else
            {
                if (FormatDefinitionCategory.Menu == formatDefinition.category)
                {
                    if (name.Equals("menu")
                        || name.Equals("module")
                        || name.Equals("ShowWelcomePage"))
                    {
                        return GetPropertyByName(name);
                    }
                }
                else if (FormatDefinitionCategory.BSP == formatDefinition.category)
                {
                }
                else if (FormatDefinitionCategory.Payment == formatDefinition.category)
                {
                }
                else if (FormatDefinitionCategory.Predefined == formatDefinition.category)
                {
                    if (name.Equals("type"))
                    {
                        return GetPropertyByName(name);
                    }
                }
            }

            if (name.Equals("name"))
            {
                return formatDefinition.name;
            }

            if (name.Equals("version"))
            {
                return formatDefinition.version;
            }

            if (name.Equals("schema_version"))
            {
                return formatDefinition.schema_version;
            }

            if (name.Equals("sbo_version"))
            {
                return formatDefinition.sbo_version;
            }

            if (name.Equals("category"))
            {
                // Returns the enum member name, e.g. "Menu".
                return System.Enum.GetName(typeof(FormatDefinitionCategory), formatDefinition.category);
            }

            LoggerHelper.GetLogger().Warning("No property named \"{0}\" is found for format name = {1}", name, formatDefinition.name);
            // Unknown names give null after a warning; all comparisons above are ordinal and
            // case-sensitive.
            return null;
        }

        [ComVisible(true)]
        public string ExportCRToXML(string rptFileName, string inputTextFile)
        {
            // Creates a new exporter for each call and keeps no state on this instance.
            RPTExportHelper exporter = new RPTExportHelper();
            return (exporter.ExportToXML(rptFileName, inputTextFile));
        }
        #endregion

        #region private functions
        private string GetPropertyByName(string propName)
        {
            // flowDefinition is non-null only after the two-argument constructor, which also sets
            // formatDefinition. The first entry with an exactly matching name wins, so duplicates
            // return the first entry's inner text.
            if (null != flowDefinition)
            {
                foreach (complexPropertyType propItem in formatDefinition.property)
                {
                    if (propItem.name.Equals(propName))
                    {
                        return propItem.InnerText;
                    }
                }
            }

            return (null);
        }
        #endregion
    }
    //end FlowInstance
}
