/*
 * Wraps a Crystal parameter field definition for COM clients and reads its name, prompt, flags,
 * limits and default-value list on demand. getDataType maps the Crystal value type to integer
 * codes 0-5. GetValidValue returns one default-value entry by index through ref arguments.
 */
using System;
using CrystalDecisions;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using System.Runtime.InteropServices;

namespace B1CRBridge
{
    [Guid("9E608704-161F-422e-8547-28D9F0B9FE9A")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId(("B1CRBridge.Parameter"))]
    public class Parameter
    {
        /// <summary>
        /// These integer codes are what getDataType returns to clients.
        /// </summary>
        private const int dtInteger   = 0;
        private const int dtFloat     = 1;
        private const int dtString    = 2;
        private const int dtDate      = 3;
        private const int dtBoolean   = 4;
        private const int dtUnknown   = 5;

        private ParameterFieldDefinition paramFieldDef;

        public Parameter(ParameterFieldDefinition paramFieldDef)
        {
            this.paramFieldDef = paramFieldDef;
        }
        
        /// <summary>
        /// An index outside 0..Count-1 throws an Exception with the message ERR_Index_Out_Of_Bound;
        /// with 3 entries, index 3 throws. A range entry leaves key and description as passed in.
        /// </summary>
        public void GetValidValue(int index, ref string key, ref string description)
        {
            if (index < 0 || index >= paramFieldDef.DefaultValues.Count)
            {
                throw new Exception(Errors.ERR_Index_Out_Of_Bound);
            }
            else if (!paramFieldDef.DefaultValues[index].IsRange)
            {
                // The discrete value goes through ToString, so a DateTime value is formatted under
                // the current culture.
                key = ((ParameterDiscreteValue)paramFieldDef.DefaultValues[index]).Value.ToString();
                description = ((ParameterDiscreteValue)paramFieldDef.DefaultValues[index]).Description;
            }
        }

        public int getValidValueCount()
        {
            return paramFieldDef.DefaultValues.Count;
        }

        public String getName()
        {
            return paramFieldDef.Name;
        }

        public String getPromptText()
        {
            return paramFieldDef.PromptText;
        }

        public int getDataType()
        {
            return GetB1ParamTypeFromCRType(paramFieldDef.ValueType);
        }

        public Boolean getAllowMultipleValues()
        {
            return paramFieldDef.EnableAllowMultipleValue;
        }

        /// <summary>
        /// Returns the numeric value of the DiscreteOrRangeKind enum.
        /// </summary>
        public int getDiscreteOrRangeKind()
        {
            return (int)paramFieldDef.DiscreteOrRangeKind;
        }

        public Boolean getAllowUserValue()
        {
            return paramFieldDef.EnableAllowEditingDefaultValue;
        }

        public String getEditMask()
        {
            return paramFieldDef.EditMask;
        }

        public String getDefaultValue()
        {
            return "";

        }

        public Boolean getIsOptionalPrompt()
        {
            return paramFieldDef.IsOptionalPrompt;
        }

        public Object getMaxValue()
        {
            return paramFieldDef.MaximumValue;
        }

        public Object getMinValue()
        {
            return paramFieldDef.MinimumValue;
        }

        /// <summary>
        /// Only CurrencyField maps to dtFloat, and NumberField maps to dtInteger. Date and DateTime
        /// both give dtDate, and every other type, such as a time field, gives dtUnknown.
        /// </summary>
        private int GetB1ParamTypeFromCRType(FieldValueType type)
        {
            int paramType = dtUnknown;

            switch (type)
            {
                case FieldValueType.NumberField:
                    paramType = dtInteger;
                    break;
                case FieldValueType.CurrencyField:
                    paramType = dtFloat;
                    break;
                case FieldValueType.StringField:
                    paramType = dtString;
                    break;
                case FieldValueType.BooleanField:
                    paramType = dtBoolean;
                    break;
                case FieldValueType.DateField:
                case FieldValueType.DateTimeField:
                    paramType = dtDate;
                    break;
                default:
                    paramType = dtUnknown;
                    break;
            }

            return paramType;
        }
    }
}
