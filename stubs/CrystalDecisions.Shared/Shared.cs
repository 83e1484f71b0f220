// Stand-in for the report engine's CrystalDecisions.Shared assembly, which can't be had here:
// only the types and members that this program calls, with names the callers use.
namespace CrystalDecisions.Shared
{
    public enum ExportFormatType { NoFormat, CrystalReport, RichText, WordForWindows, Excel, PortableDocFormat, HTML32, HTML40, ExcelRecord, Text, CharacterSeparatedValues, TabSeperatedText, EditableRTF, Xml }

    public enum AreaSectionKind { ReportHeader = 1, PageHeader, GroupHeader, Detail, GroupFooter, PageFooter, ReportFooter }

    public enum ReportObjectKind { FieldObject, TextObject, LineObject, BoxObject, SubreportObject, PictureObject }

    public enum FieldValueType { UnknownField, NumberField, CurrencyField, BooleanField, DateField, TimeField, StringField, DateTimeField, Int32sField, Int16sField }

    public enum YearFormat { LongYear, ShortYear, NoYear }
    public enum MonthFormat { NumericMonth, LeadingZeroNumericMonth, ShortMonth, LongMonth, NoMonth }
    public enum DayFormat { NumericDay, LeadingZeroNumericDay, NoDay }
    public enum HourFormat { NumericHour, NumericHourNoLeadingZero, NoHour }
    public enum MinuteFormat { NumericMinute, NumericMinuteNoLeadingZero, NoMinute }
    public enum SecondFormat { NumericSecond, NumericSecondNoLeadingZero, NoSecond }
    public enum TimeBase { TwelveHour, TwentyFourHour }
    public enum AMPMFormat { AmPmBefore, AmPmAfter }
}

namespace CrystalDecisions.Shared
{
    public enum LineStyle { NoLine, SingleLine, DoubleLine, DashLine, DotLine }
    public enum Alignment { DefaultAlign, LeftAlign, HorizontalCenterAlign, RightAlign, Justified }
    public enum PaperOrientation { DefaultPaperOrientation, Portrait, Landscape }
    public enum PaperSize { DefaultPaperSize, PaperLetter, PaperA3, PaperA4, PaperExecutive, PaperLegal }
    public enum FieldKind { DatabaseField, FormulaField, SummaryField, ParameterField, SpecialVarField, GroupNameField, RunningTotalField, SQLExpressionField }
    public enum DiscreteOrRangeKind { DiscreteValue, RangeValue, DiscreteAndRangeValue }

    /// <summary>
    /// Here PageMargins is a class, whereas in Crystal Reports it is a struct, so assigning one to
    /// another variable shares a single object instead of copying the four margins.
    /// </summary>
    public class PageMargins
    {
        public PageMargins(int leftMargin, int topMargin, int rightMargin, int bottomMargin)
        {
            this.leftMargin = leftMargin;
            this.topMargin = topMargin;
            this.rightMargin = rightMargin;
            this.bottomMargin = bottomMargin;
        }
        public int leftMargin;
        public int topMargin;
        public int rightMargin;
        public int bottomMargin;
    }

    public abstract class ParameterValue
    {
        public abstract bool IsRange { get; }
    }

    public class ParameterDiscreteValue : ParameterValue
    {
        public object Value { get; set; }
        public string Description { get; set; }
        public override bool IsRange { get { return false; } }
    }

    public class ParameterValues : System.Collections.Generic.List<ParameterValue> { }
}

namespace CrystalDecisions.Shared
{
    public class NameValuePair2
    {
        public NameValuePair2(object name, object value) { Name = name; Value = value; }
        public object Name { get; set; }
        public object Value { get; set; }
    }

    public class NameValuePairs2 : System.Collections.Generic.List<NameValuePair2>
    {
        public NameValuePair2 LookupNameValuePair(object name) { return Find(p => Equals(p.Name, name)); }
        public bool ContainsKey(object name) { return LookupNameValuePair(name) != null; }
        public object Lookup(object name) { NameValuePair2 p = LookupNameValuePair(name); return p == null ? null : p.Value; }
    }

    public class DbConnectionAttributes
    {
        public DbConnectionAttributes() { Collection = new NameValuePairs2(); }
        public NameValuePairs2 Collection { get; private set; }
    }

    public class ConnectionInfo
    {
        public ConnectionInfo() { Attributes = new DbConnectionAttributes(); }
        public DbConnectionAttributes Attributes { get; set; }
    }

    public class TableLogOnInfo : System.ICloneable
    {
        public TableLogOnInfo() { ConnectionInfo = new ConnectionInfo(); }
        public ConnectionInfo ConnectionInfo { get; set; }
        public object Clone() { return MemberwiseClone(); }
    }
}
