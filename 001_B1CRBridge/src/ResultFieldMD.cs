/*
 * Wraps a Report Application Server field for COM clients and returns either its short name or its
 * formula form with one pair of enclosing braces removed.
 */
using System;
using CrystalDecisions.ReportAppServer.DataDefModel;
using System.Runtime.InteropServices;

namespace B1CRBridge
{
    [Guid("BAC23E8F-2119-49a7-B956-6D347A8C20A4")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId(("B1CRBridge.FieldMD"))]
    public class ResultFieldMD
    {
        private ISCRField _field = null;

        public ResultFieldMD(ISCRField field)
        {
            _field = field;
        }

        public String GetFieldName()
        {
            return _field.Name;
        }

        public String GetFieldQualifiedName()
        {
            // reportName.tableName.fieldName
            String longName = _field.FormulaForm;
            // Braces are removed only when both are present: "{T.F}" gives "T.F", while "T.F" is
            // returned unchanged.
            if (longName.StartsWith("{") && longName.EndsWith("}"))
            {
                longName = longName.Substring(1, longName.Length - 2);
            }

            return longName;
        }
    }
}
