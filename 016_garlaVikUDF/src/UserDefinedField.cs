/*
 * Holds the settings of one user-defined field as a mutable object, mostly plain get/set
 * properties over private fields. Its participating view-tables are kept as one comma-separated
 * string of "view.table" entries. The ParticipatingTables and ParticipatingViews properties, and
 * their string forms, parse that string again on every read through the private list helpers,
 * which call the static single-entry splitters. Setting UDFAttributeType also rewrites the meta
 * attribute type, so the order of that setter against MetaAttributeType matters. Clear and
 * CopyValues reset or overwrite all state except the row ID, and Validate checks required settings
 * only for fields flagged with UseInXLR.
 */
using System;
using garlaVik.Meta;

namespace garlaVik.UDF
{
    // This class keeps track of the UDFs in the system
    public class UserDefinedField
    {
        // Private variables
        private int m_UdfRowID;
        /// <summary>
        /// Row ID is only assigned in the constructors; Clear and CopyValues leave it untouched, so
        /// an object keeps its identity when reset or overwritten.
        /// </summary>
        private EIXDataType m_metaDataType;
        private UDFDataTypes m_udfDataType;
        private int m_sizeID;
        private UDFAttributeTypes m_udfAttributeType;
        private bool m_useInXLR;
        /// <summary>
        /// Set to UNALTERED by every constructor, by Clear and by CopyValues; only the EditStatus
        /// setter changes it to anything else.
        /// </summary>
        private UDFEditTypes m_editStatus;

        // Private string variables
        private string m_fieldName = String.Empty;
        private string m_fieldDescription = String.Empty;
        /// <summary>
        /// Comma-separated list of "view.table" entries, for example "v1.T1,v2.T2"; the table and
        /// view properties derive their results from this string on each read.
        /// </summary>
        private string m_participatingViewTables = String.Empty;
        private string m_moduleName = String.Empty;
        private string m_moduleSystemID = String.Empty;

        // Private property variables
        private MetaAttributeTypes m_metaAttributeType = MetaAttributeTypes.UNKNOWN;
        private string m_tooltipText = String.Empty;
        private string m_metaName = String.Empty;

        // Public readonly properties
        public int UdfRowID { get { return m_UdfRowID; } }
        
        // Public full properties
        public string FieldName
        {
            get { return m_fieldName; }
            set { m_fieldName = value; }
        }
        public string FieldDescription
        {
            get { return m_fieldDescription; }
            set { m_fieldDescription = value; }
        }
        /// <summary>
        /// Splits on every comma without removing empty entries, trimming or removing duplicates,
        /// so an empty list string yields a one-element array holding an empty string.
        /// </summary>
        public string[] ParticipatingViewTables 
        {
            get 
            {
                string[] viewTablesArray = null;
                viewTablesArray = m_participatingViewTables.Split(',');
                if (viewTablesArray == null)
                {
                    viewTablesArray = new string[0];
                }
                return viewTablesArray; 
            } 
        }
        /// <summary>
        /// Raw stored list; setting it changes what ParticipatingTables and ParticipatingViews
        /// return on their next read, since nothing is cached.
        /// </summary>
        public string ParticipatingViewTablesString
        {
            get { return m_participatingViewTables; }
            set { m_participatingViewTables = value; }
        }
        /// <summary>
        /// Parses the stored list on each call and throws if any entry does not hold exactly one
        /// dot.
        /// </summary>
        public string[] ParticipatingTables
        {
            get { return getTablesFromViewTablesList(m_participatingViewTables); }
        }
        public string ParticipatingTablesString
        {
            get
            {
                string[] participatingtables = null;
                string stringout = string.Empty;

                // Empty entries are skipped, so an empty list string returns an empty string.
                participatingtables = getTablesFromViewTablesList(m_participatingViewTables);
                // Joins the table names with commas and then drops the trailing comma: ["T1","T2"]
                // becomes "T1,T2," and then "T1,T2".
                if (participatingtables.Length > 0)
                {
                    // Loop through the tables and add them to the sting
                    foreach (string table in participatingtables)
                    {
                        stringout = stringout + table + ",";
                    }

                    // Remove the last comma
                    stringout = stringout.Substring(0, stringout.Length - 1);
                }
                return stringout;
            }
        }
        /// <summary>
        /// Parses the stored list on each call and throws if any entry does not hold exactly one
        /// dot.
        /// </summary>
        public string[] ParticipatingViews
        {
            get { return getViewsFromViewTablesList(m_participatingViewTables); }
        }
        public string ParticipatingViewsString
        {
            get
            {
                string[] participatingviews = null;
                string stringout = string.Empty;

                // Empty entries are skipped, so an empty list string returns an empty string.
                participatingviews = getViewsFromViewTablesList(m_participatingViewTables);
                // Joins the view names the same way as ParticipatingTablesString: ["v1","v2"]
                // becomes "v1,v2".
                if (participatingviews.Length > 0)
                {
                    // Loop through the views and add them to the sting
                    foreach (string view in participatingviews)
                    {
                        stringout = stringout + view + ",";
                    }

                    // Remove the last comma
                    stringout = stringout.Substring(0, stringout.Length - 1);
                }
                return stringout;
            }
        }
        public string ModuleName
        {
            get { return m_moduleName; }
            set { m_moduleName = value; }
        }
        public string ModuleSystemID
        {
            get { return m_moduleSystemID; }
            set { m_moduleSystemID = value; }
        }
        public EIXDataType MetaDataType
        {
            get { return m_metaDataType; }
            set { m_metaDataType = value; }
        }
        public UDFDataTypes UDFDataType
        {
            get { return m_udfDataType; }
            set { m_udfDataType = value; }
        }
        public int SizeID
        {
            get { return m_sizeID; }
            set { m_sizeID = value; }
        }
        /// <summary>
        /// This setter stores the value as given, but a later UDFAttributeType assignment
        /// overwrites it, so set the attribute type first when a different meta type is wanted.
        /// </summary>
        public MetaAttributeTypes MetaAttributeType
        {
            get { return m_metaAttributeType; }
            set { m_metaAttributeType = value; }
        }
        /// <summary>
        /// Setting this also derives the meta attribute type, overwriting any earlier
        /// MetaAttributeType value; reading it back returns the stored UDF value unchanged.
        /// </summary>
        public UDFAttributeTypes UDFAttributeType
        {
            get { return m_udfAttributeType; }
            set
            {
                // Set the meta attribute type at the same time as the 
                // udf attribute type is set
                switch (value)
                {
                    case UDFAttributeTypes.PROGRAM_SELECTED_DIMENSION_ATTRIBUTE:
                        m_metaAttributeType = MetaAttributeTypes.DIMENSION_ATTRIBUTE; 
                        break;
                    // Fact dimensions map to UNKNOWN on the meta side, not to a dimension type.
                    case UDFAttributeTypes.PROGRAM_SELECTED_FACT_DIMENSION:
                    case UDFAttributeTypes.USER_SELECTED_FACT_DIMENSION:
                        m_metaAttributeType = MetaAttributeTypes.UNKNOWN;
                        break;
                    case UDFAttributeTypes.PROGRAM_SELECTED_FACT_LIGHT_DIMENSION: 
                    case UDFAttributeTypes.USER_SELECTED_FACT_LIGHT_DIMENSION:
                        m_metaAttributeType = MetaAttributeTypes.FACT_LIGHT_DIMENSION;
                        break;
                    case UDFAttributeTypes.PROGRAM_SELECTED_FACT_MEASURE:
                    case UDFAttributeTypes.USER_SELECTED_FACT_MEASURE:
                        m_metaAttributeType =MetaAttributeTypes.FACT_MEASURE;
                        break;
                    // USER_SELECTED_UNDESCIDED, UNKNOWN and any value not listed above all end up
                    // as UNKNOWN.
                    default:
                        m_metaAttributeType = MetaAttributeTypes.UNKNOWN;
                        break;
                }

                // Set the udf attribute type
                m_udfAttributeType = value;
            }
        }
        /// <summary>
        /// Gates Validate: when false, Validate performs no checks at all.
        /// </summary>
        public bool UseInXLR
        {
            get { return m_useInXLR; }
            set { m_useInXLR = value; }
        }
        public string TooltipText
        {
            get { return m_tooltipText; }
            set { m_tooltipText = value; }
        }
        public string MetaName
        {
            get { return m_metaName; }
            set { m_metaName = value; }
        }
        public UDFEditTypes EditStatus
        {
            get { return m_editStatus; }
            set { m_editStatus = value; }
        }
        /// <summary>
        /// Computed on every read from the stored UDF attribute type; there is no setter.
        /// </summary>
        public string DisplayAttributeType
        {
            get { return UDFAttributeTypeToDisplayAttributeType(m_udfAttributeType); }
        }        

        // Constructor
        public UserDefinedField()
        {
            // Row ID 0 is the value for a field that was not built from an ID.
            m_UdfRowID = 0;
            m_fieldName = String.Empty;
            m_fieldDescription = String.Empty;
            m_participatingViewTables = String.Empty;
            m_moduleName = String.Empty;
            m_moduleSystemID = String.Empty;
            m_metaDataType = EIXDataType.that_EIXDataTypeDimension;
            m_udfDataType = UDFDataTypes.UNKNOWN;
            m_sizeID = 0;
            m_metaAttributeType = MetaAttributeTypes.UNKNOWN;
            m_udfAttributeType = UDFAttributeTypes.UNKNOWN;
            m_useInXLR = false;
            m_tooltipText = String.Empty;
            m_metaName = String.Empty;
            m_editStatus = UDFEditTypes.UNALTERED;
        }
        /// <summary>
        /// Same defaults as the parameterless constructor except for the row ID.
        /// </summary>
        public UserDefinedField(int UDFID)
        {
            m_UdfRowID = UDFID;
            m_fieldName = String.Empty;
            m_fieldDescription = String.Empty;
            m_participatingViewTables = String.Empty;
            m_moduleName = String.Empty;
            m_moduleSystemID = String.Empty;
            m_metaDataType = EIXDataType.that_EIXDataTypeDimension;
            m_udfDataType = UDFDataTypes.UNKNOWN;
            m_sizeID = 0;
            m_metaAttributeType = MetaAttributeTypes.UNKNOWN;
            m_udfAttributeType = UDFAttributeTypes.UNKNOWN;
            m_useInXLR = false;
            m_tooltipText = String.Empty;
            m_metaName = String.Empty;
            m_editStatus = UDFEditTypes.UNALTERED;
        }
        /// <summary>
        /// Copies every field straight from the source, including the row ID and the meta attribute
        /// type, without going through the UDFAttributeType setter, so the source's meta mapping is
        /// kept as is. Edit status is not copied; the new object starts as UNALTERED.
        /// </summary>
        public UserDefinedField(UserDefinedField copy)
        {
            m_UdfRowID = copy.m_UdfRowID;
            m_fieldName = copy.m_fieldName;
            m_fieldDescription = copy.m_fieldDescription;
            m_participatingViewTables = copy.m_participatingViewTables;
            m_moduleName = copy.m_moduleName;
            m_moduleSystemID = copy.m_moduleSystemID;
            m_metaDataType = copy.m_metaDataType;
            m_udfDataType = copy.m_udfDataType;
            m_sizeID = copy.m_sizeID;
            m_metaAttributeType = copy.m_metaAttributeType;
            m_udfAttributeType = copy.m_udfAttributeType;
            m_useInXLR = copy.m_useInXLR;
            m_tooltipText = copy.m_tooltipText;
            m_metaName = copy.m_metaName;
            // Reset rather than copied, so a fresh copy never carries the source's pending edit
            // state.
            m_editStatus = UDFEditTypes.UNALTERED;
        }

        //*************************************************************
        // Get display attribute type
        //*************************************************************
        public static string UDFAttributeTypeToDisplayAttributeType(UDFAttributeTypes attributeType)
        {
            string stringout = string.Empty;
            // Program-selected and user-selected variants share one label, so the label alone does
            // not show which kind was chosen.
            switch (attributeType)
            {
                case UDFAttributeTypes.UNKNOWN:
                    stringout = "Unknown";
                    break;
                case UDFAttributeTypes.PROGRAM_SELECTED_DIMENSION_ATTRIBUTE:
                    stringout = "Dimension attribute";
                    break;
                case UDFAttributeTypes.PROGRAM_SELECTED_FACT_LIGHT_DIMENSION:
                case UDFAttributeTypes.USER_SELECTED_FACT_LIGHT_DIMENSION:
                    stringout = "Light dimension";
                    break;
                case UDFAttributeTypes.PROGRAM_SELECTED_FACT_DIMENSION:
                case UDFAttributeTypes.USER_SELECTED_FACT_DIMENSION:
                    stringout = "Dimension";
                    break;
                case UDFAttributeTypes.PROGRAM_SELECTED_FACT_MEASURE:
                case UDFAttributeTypes.USER_SELECTED_FACT_MEASURE:
                    stringout = "Measure";
                    break;
                case UDFAttributeTypes.USER_SELECTED_UNDESCIDED:
                    stringout = "Undescided";
                    break;
                // Values not listed above give an empty string rather than "Unknown".
                default:
                    stringout = "";
                    break;
            }
            return stringout;
        }
        //*************************************************************
        // Function to get the view from viewtable
        //*************************************************************
        public static string GetViewFromViewTable(string viewTable)
        {
            string[] splittedViewTable = null;
            string returnstring = string.Empty;
            
            // Split the viewtable and return the view
            splittedViewTable = viewTable.Split('.');
            if(splittedViewTable.Length != 2)
            {
                throw new Exception("An error occured on the format of the viewtable. " +
                                    "The viewtable could not be splitted. " +
                                    "Viewtable: " + viewTable);
            }
            // The view is the part before the dot; trimming removes spaces around commas in the
            // list, so " v2.t1" yields "v2".
            returnstring = splittedViewTable[0];

            // Remove the spaces
            returnstring = returnstring.Trim();

            return returnstring;
        }
        //*************************************************************
        // Function to get the table from the viewtable
        //*************************************************************
        public static string GetTableFromViewTable(string viewTable)
        {
            string[] splittedViewTable = null;
            string returnstring = string.Empty;

            // Split the viewtable
            splittedViewTable = viewTable.Split('.');
            if(splittedViewTable.Length != 2)
            {
                throw new Exception("An error occured on the format of the viewtable. " +
                                    "The viewtable could not be splitted. " +
                                    "Viewtable: " + viewTable);
            }

            // Get the table
            returnstring = splittedViewTable[1];

            // Remove the spaces
            returnstring = returnstring.Trim();

            return returnstring;
        }
        //*************************************************************
        // Functions
        //*************************************************************
        public void Clear()
        {
            // Resets every value except the row ID, which stays as set by the constructor.
            m_fieldName = String.Empty;
            m_fieldDescription = String.Empty;
            m_participatingViewTables = String.Empty;
            m_moduleName = String.Empty;
            m_moduleSystemID = String.Empty;
            m_metaDataType = EIXDataType.that_EIXDataTypeDimension;
            m_udfDataType = UDFDataTypes.UNKNOWN;
            m_sizeID = 0;
            m_metaAttributeType = MetaAttributeTypes.UNKNOWN;
            m_udfAttributeType = UDFAttributeTypes.UNKNOWN;
            m_useInXLR = false;
            m_tooltipText = String.Empty;
            m_metaName = String.Empty;
            m_editStatus = UDFEditTypes.UNALTERED;
        }
        /// <summary>
        /// Takes all values from another field except its row ID, so this object keeps its own
        /// identity. Fields are copied directly, bypassing the UDFAttributeType setter mapping, and
        /// the edit status is reset to UNALTERED instead of copied.
        /// </summary>
        public void CopyValues(UserDefinedField copy)
        {
            m_fieldName = copy.m_fieldName;
            m_fieldDescription = copy.m_fieldDescription;
            m_participatingViewTables = copy.m_participatingViewTables;
            m_moduleName = copy.m_moduleName;
            m_moduleSystemID = copy.m_moduleSystemID;
            m_metaDataType = copy.m_metaDataType;
            m_udfDataType = copy.m_udfDataType;
            m_sizeID = copy.m_sizeID;
            m_metaAttributeType = copy.m_metaAttributeType;
            m_udfAttributeType = copy.m_udfAttributeType;
            m_useInXLR = copy.m_useInXLR;
            m_tooltipText = copy.m_tooltipText;
            m_metaName = copy.m_metaName;
            m_editStatus = UDFEditTypes.UNALTERED;
        }
        public override string ToString()
        {
            string stringout = String.Empty;

            // Make a string of the UDF for debugging and logging
            stringout = m_useInXLR.ToString()           + ";"
                      + m_UdfRowID.ToString()           + ";"
                      + m_fieldName                     + ";"
                      + m_fieldDescription              + ";"
                      + m_moduleName                    + ";"
                      + m_udfDataType.ToString()        + ";"
                      + m_udfAttributeType.ToString()   + ";"
                      + m_tooltipText                   + ";"
                      + m_sizeID.ToString()             + ";"
                      + m_metaName                      + ";"
                      + m_metaAttributeType.ToString()  + ";"
                      + m_metaDataType.ToString()       + ";"
                      + m_editStatus.ToString()         + ";"
                      + m_moduleSystemID                + ";"
                      + m_participatingViewTables;

            return stringout;
        }
        /// <summary>
        /// Checks in order and throws on the first failure, so a caller sees only one problem per
        /// call; returns without checking anything when UseInXLR is false.
        /// </summary>
        public void Validate()
        {
            // Validate that all required fields are set
            if (this.m_useInXLR == true)
            {
                // The data type must be set to something other than UNKNOWN.
                if (this.m_udfDataType == UDFDataTypes.UNKNOWN)
                {
                    throw new Exception("This field is marked for use in the application " +
                                        "without having a valid data-type set. " +
                                        "Please set a valid data-type on this field before adding it. " +
                                        "UDFID: " + m_UdfRowID + ", " +
                                        "FieldName: " + m_fieldName + ", " +
                                        "ModuleName: " + m_moduleName);
                }
                // An attribute type that is still UNKNOWN, or the user-selected undecided value,
                // counts as not chosen.
                if (this.m_udfAttributeType == UDFAttributeTypes.USER_SELECTED_UNDESCIDED ||
                    this.m_udfAttributeType == UDFAttributeTypes.UNKNOWN)
                {
                    throw new Exception("This field is marked for use in the application " +
                                        "without having a valid attribute-type set. " +
                                        "Please set a valid attribute-type on this field before adding it. " +
                                        "UDFID: " + m_UdfRowID + ", " +
                                        "FieldName: " + m_fieldName + ", " +
                                        "ModuleName: " + m_moduleName);
                }
                // Both names must be non-empty; this message omits the field name because it may
                // be the empty value being reported.
                if (this.m_fieldName == "" ||
                    this.m_moduleName == "")
                {
                    throw new Exception("This field is marked for use in the application " +
                                        "without having a field-name and a module-name. " +
                                        "Please set a valid field-name and module-name on this field before adding it. " +
                                        "UDFID: " + m_UdfRowID + ", " +
                                        "ModuleName: " + m_moduleName);
                }
            }
        }

        /// <summary>
        /// Builds the list of distinct table names from the stored view-table string, keeping the
        /// order in which tables first appear. Example: "v1.T1, v2.t1,v1.T2" gives "T1", then "t1"
        /// (skipped as a case-insensitive duplicate of "T1"), then "T2", so the result is
        /// ["T1","T2"].
        /// </summary>
        private string[] getTablesFromViewTablesList(string viewTableList)
        {
            // Declare local variables
            string[] splittedList = null;
            string[] tableListOUT = null;
            System.Collections.ArrayList alltables = null;
            bool existsInList = false;
            int i = 0;
            string table = string.Empty;

            // Split the string whith , as the seperator
            alltables = new System.Collections.ArrayList();
            // RemoveEmptyEntries drops zero-length pieces such as those from ",," or a trailing
            // comma, but a piece holding only spaces is kept and then makes GetTableFromViewTable
            // throw, since it has no dot.
            splittedList = m_participatingViewTables.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            // Loop throug the result and only add it to the list if it does not apear there already
            if (splittedList != null)
            {
                foreach (string tableview in splittedList)
                {
                    // Get the table
                    table = GetTableFromViewTable(tableview);

                    // Check if the table already exists in the list
                    existsInList = false;
                    foreach (string listtable in alltables)
                    {
                        // Comparison is case-insensitive by upper-casing both sides; the first
                        // spelling seen is the one kept.
                        if (listtable.ToUpper() == table.ToUpper())
                        {
                            existsInList = true;
                            break;
                        }
                    }
                    if (!existsInList)
                    {
                        // Add the table to the list
                        alltables.Add(table);
                    }
                }

                // Add all the elements in the list to the table array
                tableListOUT = new string[alltables.Count];
                i = 0;
                foreach (string listtable in alltables)
                {
                    tableListOUT[i] = listtable;
                    i++;
                }
            }
            else
            {
                tableListOUT = new string[0];
            }
            return tableListOUT;
        }
        /// <summary>
        /// Mirrors getTablesFromViewTablesList but keeps the part before each dot. Example: "v1.T1,
        /// v2.t1,v1.T2" gives "v1", "v2" (trimmed from " v2"), then "v1" again as a duplicate, so
        /// the result is ["v1","v2"].
        /// </summary>
        private string[] getViewsFromViewTablesList(string viewTableList)
        {
            // Declare local variables
            string[] splittedList = null;
            string[] tableListOUT = null;
            System.Collections.ArrayList allviews = null;
            bool existsInList = false;
            int i = 0;
            string view = string.Empty;

            // Split the string whith , as the seperator
            allviews = new System.Collections.ArrayList();
            // Same splitting rules as the table helper: zero-length pieces are dropped, but a
            // whitespace-only piece makes GetViewFromViewTable throw.
            splittedList = m_participatingViewTables.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            // Loop throug the result and only add it to the list if it does not apear there already
            if (splittedList != null)
            {
                foreach (string viewtableview in splittedList)
                {
                    // Get the view
                    view = GetViewFromViewTable(viewtableview);

                    // Check if the view already exists in the list
                    existsInList = false;
                    foreach (string listview in allviews)
                    {
                        // Views are matched case-insensitively, so "V1" and "v1" count as one view
                        // and the first spelling is kept.
                        if (listview.ToUpper() == view.ToUpper())
                        {
                            existsInList = true;
                            break;
                        }
                    }
                    if (!existsInList)
                    {
                        // Add the view to the list
                        allviews.Add(view);
                    }
                }

                // Add all the elements in the list to the view array
                tableListOUT = new string[allviews.Count];
                i = 0;
                foreach (string listview in allviews)
                {
                    tableListOUT[i] = listview;
                    i++;
                }
            }
            else
            {
                tableListOUT = new string[0];
            }
            return tableListOUT;
        }
    }
}
