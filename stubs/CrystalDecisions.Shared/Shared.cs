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
