/*
 * Turns a report field object into a ReportField node under its section and maps the reporting
 * engine's value types onto the tree's own FieldValueType.
 */
using System;
using CrystalDecisions.CrystalReports.Engine;
using BELLERIA.Data.Adapter.CrystalReport2008;
using EngineValueType = CrystalDecisions.Shared.FieldValueType;

namespace BELLERIA.Data.Adapter
{
    public partial class RPTAdapter
    {
        /// <summary>
        /// Adds a field node with the field's value type and, for dates and times, its format string.
        /// </summary>
        private static void ConstructField(ReportSection parent, FieldObject fieldObj)
        {
            // CreateNode returns a ReportField for this kind, so the as cast yields a node here.
            ReportField fn = ReportNode.CreateNode(ReportNodeType.FieldObject) as ReportField;
            fn.Name = fieldObj.Name;
            // A field with no data source gets Unknown instead of a mapped type.
            fn.ValueType = fieldObj.DataSource == null ? FieldValueType.Unknown : ToValueType(fieldObj.DataSource.ValueType);
            ConvertFieldFormatString(fn, fieldObj);
            // Adding the node through _childs sets its Parent to the section.
            parent._childs.Add(fn);
        }

        private static FieldValueType ToValueType(EngineValueType type)
        {
            switch (type)
            {
                case EngineValueType.StringField: return FieldValueType.String;
                case EngineValueType.DateField: return FieldValueType.Date;
                case EngineValueType.TimeField: return FieldValueType.Time;
                case EngineValueType.DateTimeField: return FieldValueType.DateTime;
                case EngineValueType.NumberField: return FieldValueType.Decimal;
                // Both signed integer widths map to Int, and any engine type not listed here
                // becomes Unknown.
                case EngineValueType.Int16sField:
                case EngineValueType.Int32sField: return FieldValueType.Int;
                case EngineValueType.CurrencyField: return FieldValueType.Currency;
                case EngineValueType.BooleanField: return FieldValueType.Boolean;
                default: return FieldValueType.Unknown;
            }
        }
    }

    public class RPTNoDataException : Exception
    {
        public RPTNoDataException() : base("The report has no data to export.")
        {
        }
    }

    public class RPTTreeParsingException : Exception
    {
        /// <summary>
        /// The inner exception's message is repeated in this message, and the inner exception
        /// itself is kept for its stack trace.
        /// </summary>
        public RPTTreeParsingException(Exception inner) : base("The report tree can't be read: " + inner.Message, inner)
        {
        }
    }
}
