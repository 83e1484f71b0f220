/*
 * Enumerations shared by the report adapter. ReportNodeType tags each node of the layout tree that
 * RPTAdapter builds, FieldDefinitionType names the source of a field, and FieldValueType gives a
 * field's data type.
 */
using System;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace BELLERIA.Data.Adapter.CrystalReport2008
{
    public enum ReportNodeType
    {
        Root = 0x0, 
        Unknown = 0x1,
        Detail = 0x2,
        Group = 0x3,
        GroupFooter = 0x4,
        GroupHeader = 0x5, 
        Page = 0x6,
        PageFooter = 0x7,
        PageHeader = 0x8,
        ReportFooter = 0x9,
        ReportHeader = 0xA,
        Section = 0xB,
        FieldObject = 0xC,
        TextObject = 0xD,
        SubReport = 0xE
    }

    public enum FieldDefinitionType
    {
        DatabaseField = 0x0,
        FormulaField = 0x1, 
        ParameterField = 0x2,
        GroupNameField = 0x3,
        RunningTotalField = 0x4,
        SpecialVarField = 0x5,
        SQLExpressionField = 0x6,
        SummaryField = 0x7
    }

    /// <summary>
    /// RPTAdapter.ConvertFieldFormatString reads this value and builds a .NET format string only
    /// for Date, Time and DateTime fields.
    /// </summary>
    public enum FieldValueType
    {
        Unknown = 0x0,
        String = 0x1,
        Date = 0x2,
        Time = 0x3,
        DateTime = 0x4,
        Decimal = 0x5,
        Int = 0x6,
        Currency = 0x7,
        Boolean = 0x8
    }
}
