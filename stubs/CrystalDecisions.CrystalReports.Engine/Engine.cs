// Stand-in for the report engine (CrystalDecisions.CrystalReports.Engine), a renderer that can't be
// had here and is not rebuilt. It holds only the object model that this program reads. Load reads
// a plain XML description of a report, not a real report file:
//   <Report title="" comments="">
//     <SavedData>tab-separated rows, exported as they stand</SavedData>
//     <PrintOptions left="" top="" right="" bottom="" width="" height="" orientation="Portrait|Landscape" paper="PaperA4|..."/>
//     <Table name="" location="" connection="DRIVER={...};..."><Field name="" type="StringField|..."/></Table>
//     <Area name="" kind="ReportHeader|PageHeader|GroupHeader|Detail|GroupFooter|PageFooter|ReportFooter" suppress="" hide="">
//       <Section name="" suppress="" background="r,g,b">
//         Every object may carry left, top, width, height (twips), css, suppress, canGrow, align and
//         the lines leftLine, rightLine, topLine, bottomLine (a LineStyle).
//         <Field name="" type="StringField|DateField|TimeField|DateTimeField|..." kind="DatabaseField|FormulaField|..."
//                formula="{Table.Field}" field="" font="name,size[,bold][,italic][,underline][,strikeout]"
//                year="" month="" day=""
//                hour="" minute="" second="" timeBase="" ampm="" am="" pm="" hourMinute="" minuteSecond="" dateTime=""/>
//         <Text name="">text</Text>
//         <Subreport name="" subreport=""><Report>...</Report></Subreport>
//       </Section>
//     </Area>
//   </Report>
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument
    {
        private XmlElement m_root;
        private readonly Dictionary<string, XmlElement> m_subreports = new Dictionary<string, XmlElement>();

        public ReportDocument()
        {
            ReportOptions = new ReportOptions();
            ReportDefinition = new ReportDefinition();
            PrintOptions = new PrintOptions();
            Database = new Database();
            Subreports = new Subreports();
        }

        public PrintOptions PrintOptions { get; private set; }
        public SummaryInfo SummaryInfo { get; private set; }
        public Database Database { get; private set; }
        public Subreports Subreports { get; private set; }
        public bool IsSubreport { get; private set; }
        public string Name { get; private set; }

        public ReportOptions ReportOptions { get; private set; }
        public ReportDefinition ReportDefinition { get; private set; }
        public bool HasSavedData { get { return m_root != null && m_root["SavedData"] != null; } }
        public string FileName { get; private set; }

        /// <summary>
        /// This reads the XML description only, not a .rpt report file as the Crystal Reports
        /// engine does, so a report file that is not well-formed XML fails here with an
        /// XmlException.
        /// </summary>
        public virtual void Load(string filename)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(filename);
            FileName = filename;
            Read(doc.DocumentElement);
        }

        private void Read(XmlElement root)
        {
            m_root = root;
            SummaryInfo = new SummaryInfo { ReportTitle = root.GetAttribute("title"), ReportComments = root.GetAttribute("comments") };
            ReportDefinition.Areas.Clear();
            XmlElement po = root["PrintOptions"];
            if (po != null)
            {
                PrintOptions.PageMargins = new PageMargins(Int(po, "left"), Int(po, "top"), Int(po, "right"), Int(po, "bottom"));
                PrintOptions.PageContentWidth = Int(po, "width");
                PrintOptions.PageContentHeight = Int(po, "height");
                PrintOptions.PaperOrientation = Enum(po, "orientation", PaperOrientation.Portrait);
                PrintOptions.PaperSize = Enum(po, "paper", PaperSize.PaperA4);
            }
            foreach (XmlElement t in root.SelectNodes("Table"))
            {
                Table table = new Table { Name = t.GetAttribute("name"), Location = t.GetAttribute("location") };
                if (t.HasAttribute("connection"))
                {
                    DbConnectionAttributes qe = new DbConnectionAttributes();
                    qe.Collection.Add(new NameValuePair2("Connection String", t.GetAttribute("connection")));
                    table.LogOnInfo.ConnectionInfo.Attributes.Collection.Add(new NameValuePair2("QE_LogonProperties", qe));
                }
                foreach (XmlElement f in t.SelectNodes("Field"))
                    table.Fields.Add(new FieldDefinition { Name = f.GetAttribute("name"), ValueType = Enum(f, "type", FieldValueType.StringField) });
                Database.Tables.Add(table);
            }
            foreach (XmlElement a in root.SelectNodes("Area"))
            {
                Area area = new Area(a.GetAttribute("name"), Kind(a), Bool(a, "suppress"), Bool(a, "hide"));
                foreach (XmlElement s in a.SelectNodes("Section"))
                {
                    Section section = new Section(s.GetAttribute("name"), area.Kind, Bool(s, "suppress"), Colour(s.GetAttribute("background")));
                    foreach (XmlElement o in s.ChildNodes.OfType())
                    {
                        ReportObject ro = ReadObject(o);
                        if (ro != null) section.ReportObjects.Add(ro);
                    }
                    area.Sections.Add(section);
                    ReportDefinition.Sections.Add(section);
                    ReportDefinition.ReportObjects.AddRange(section.ReportObjects);
                }
                ReportDefinition.Areas.Add(area);
            }
        }

        private ReportObject ReadObject(XmlElement o)
        {
            ReportObject ro = ReadKind(o);
            if (ro == null) return null;
            ro.Left = Int(o, "left"); ro.Top = Int(o, "top"); ro.Width = Int(o, "width"); ro.Height = Int(o, "height");
            ro.ObjectFormat.CssClass = o.GetAttribute("css");
            ro.ObjectFormat.EnableSuppress = Bool(o, "suppress");
            ro.ObjectFormat.EnableCanGrow = Bool(o, "canGrow");
            ro.ObjectFormat.HorizontalAlignment = Enum(o, "align", Alignment.DefaultAlign);
            ro.Border.LeftLineStyle = Enum(o, "leftLine", LineStyle.NoLine);
            ro.Border.RightLineStyle = Enum(o, "rightLine", LineStyle.NoLine);
            ro.Border.TopLineStyle = Enum(o, "topLine", LineStyle.NoLine);
            ro.Border.BottomLineStyle = Enum(o, "bottomLine", LineStyle.NoLine);
            return ro;
        }

        private ReportObject ReadKind(XmlElement o)
        {
            switch (o.LocalName)
            {
                case "Text":
                    return new TextObject { Name = o.GetAttribute("name"), Text = o.InnerText };
                case "Field":
                    FieldObject f = new FieldObject { Name = o.GetAttribute("name") };
                    f.DataSource = new FieldDefinition
                    {
                        Name = Attr(o, "field", f.Name),
                        FormulaName = o.GetAttribute("formula"),
                        Kind = Enum(o, "kind", FieldKind.FormulaField),
                        ValueType = Enum<FieldValueType>(o, "type", FieldValueType.StringField)
                    };
                    string[] font = Attr(o, "font", "Arial,10").Split(',');
                    FontStyle style = FontStyle.Regular;
                    for (int i = 2; i < font.Length; i++) style |= (FontStyle)System.Enum.Parse(typeof(FontStyle), font[i], true);
                    f.Font = new Font(font[0], float.Parse(font[1], System.Globalization.CultureInfo.InvariantCulture), style);
                    f.FieldFormat.DateFormat = DateFormat(o);
                    f.FieldFormat.TimeFormat = TimeFormat(o);
                    f.FieldFormat.DateTimeFormat = new DateTimeFieldFormat { DateFormat = DateFormat(o), TimeFormat = TimeFormat(o), DateTimeSeparator = Attr(o, "dateTime", " ") };
                    return f;
                case "Subreport":
                    string name = Attr(o, "subreport", o.GetAttribute("name"));
                    m_subreports[name] = o["Report"];
                    Subreports.Add(OpenSubreport(name));
                    return new SubreportObject(this) { Name = o.GetAttribute("name"), SubreportName = name };
            }
            // Other elements are dropped, so lines, boxes, pictures, charts, cross-tabs and the
            // engine's other object kinds never appear in the object model.
            return null;
        }

        public ReportDocument OpenSubreport(string subreportName)
        {
            XmlElement root;
            if (!m_subreports.TryGetValue(subreportName, out root) || root == null)
                throw new LoadSaveReportException("Subreport " + subreportName + " is not in the report.");
            ReportDocument sub = new ReportDocument { IsSubreport = true, Name = subreportName };
            sub.Read(root);
            return sub;
        }

        public void ExportToDisk(ExportFormatType formatType, string fileName)
        {
            using (Stream s = ExportToStream(formatType))
            using (FileStream fs = File.Create(fileName))
                s.CopyTo(fs);
        }

        /// <summary>Tab-separated text is the saved data as it stands; XML is the description itself.</summary>
        public Stream ExportToStream(ExportFormatType formatType)
        {
            string text;
            // Nothing is rendered here: Text gives the XML description rather than the formatted
            // report. Any format but these three throws, where the engine also exports PDF, Word,
            // Excel and more.
            if (formatType == ExportFormatType.TabSeperatedText)
            {
                // The tables' connections are never used: without saved data and with dummy data
                // off this throws, where the engine would read the data from the database.
                if (!HasSavedData && !ReportOptions.EnableUseDummyData)
                    throw new ParameterFieldCurrentValueException("The report has no data.");
                text = HasSavedData ? m_root["SavedData"].InnerText : "";
            }
            else if (formatType == ExportFormatType.Xml || formatType == ExportFormatType.Text)
                text = m_root.OuterXml;
            else
                throw new NotSupportedException("The stand-in exports text and XML only.");
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>Writes the description back, with the summary info.</summary>
        public void SaveAs(string filename, bool saveData)
        {
            m_root.SetAttribute("title", SummaryInfo.ReportTitle ?? "");
            m_root.SetAttribute("comments", SummaryInfo.ReportComments ?? "");
            if (!saveData && m_root["SavedData"] != null) m_root.RemoveChild(m_root["SavedData"]);
            // This writes the XML description back, not the .rpt format the engine saves.
            m_root.OwnerDocument.Save(filename);
        }

        /// <summary>
        /// The body is empty here, while the engine's Close releases the loaded report, so calling
        /// it changes nothing in this stub.
        /// </summary>
        public void Close() { }
        public void Dispose() { Close(); }

        private static string Attr(XmlElement e, string name, string fallback)
        {
            return e.HasAttribute(name) ? e.GetAttribute(name) : fallback;
        }
        private static int Int(XmlElement e, string name) { return int.Parse(Attr(e, name, "0")); }
        private static bool Bool(XmlElement e, string name) { return Attr(e, name, "false") == "true"; }
        private static T Enum<T>(XmlElement e, string name, T fallback) where T : struct
        {
            return e.HasAttribute(name) ? (T)System.Enum.Parse(typeof(T), e.GetAttribute(name)) : fallback;
        }
        private static AreaSectionKind Kind(XmlElement e) { return Enum(e, "kind", AreaSectionKind.Detail); }
        private static Color Colour(string rgb)
        {
            if (rgb.Length == 0) return Color.White;
            string[] p = rgb.Split(',');
            return Color.FromArgb(int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2]));
        }
        private static DateFieldFormat DateFormat(XmlElement o)
        {
            return new DateFieldFormat
            {
                YearFormat = Enum(o, "year", YearFormat.LongYear),
                MonthFormat = Enum(o, "month", MonthFormat.LeadingZeroNumericMonth),
                DayFormat = Enum(o, "day", DayFormat.LeadingZeroNumericDay)
            };
        }
        private static TimeFieldFormat TimeFormat(XmlElement o)
        {
            return new TimeFieldFormat
            {
                HourFormat = Enum(o, "hour", HourFormat.NumericHour),
                MinuteFormat = Enum(o, "minute", MinuteFormat.NumericMinute),
                SecondFormat = Enum(o, "second", SecondFormat.NumericSecond),
                TimeBase = Enum(o, "timeBase", TimeBase.TwentyFourHour),
                AMPMFormat = Enum(o, "ampm", AMPMFormat.AmPmAfter),
                AMString = Attr(o, "am", "AM"),
                PMString = Attr(o, "pm", "PM"),
                HourMinuteSeparator = Attr(o, "hourMinute", ":"),
                MinuteSecondSeparator = Attr(o, "minuteSecond", ":")
            };
        }
    }

    static class XmlExtensions
    {
        public static IEnumerable<XmlElement> OfType(this XmlNodeList nodes)
        {
            foreach (XmlNode n in nodes) if (n is XmlElement) yield return (XmlElement)n;
        }
    }

    public class ReportOptions
    {
        public bool EnableUseDummyData { get; set; }
    }

    public class ReportDefinition
    {
        public ReportDefinition() { Areas = new Areas(); Sections = new Sections(); ReportObjects = new ReportObjects(); }
        public Areas Areas { get; private set; }
        public Sections Sections { get; private set; }
        public ReportObjects ReportObjects { get; private set; }
    }

    public class Areas : List<Area> { }
    public class Sections : List<Section> { }
    /// <summary>Base of the engine's object collections.</summary>
    public class SCRCollection : List<ReportObject> { }
    public class ReportObjects : SCRCollection { }
    public class Subreports : List<ReportDocument> { }
    public class Tables : List<Table> { }
    public class DatabaseFieldDefinitions : List<FieldDefinition> { }

    public class PrintOptions
    {
        public PrintOptions() { PageMargins = new PageMargins(0, 0, 0, 0); }
        public PageMargins PageMargins { get; set; }
        public int PageContentWidth { get; set; }
        public int PageContentHeight { get; set; }
        public PaperOrientation PaperOrientation { get; set; }
        public PaperSize PaperSize { get; set; }
    }

    public class Database
    {
        public Database() { Tables = new Tables(); }
        public Tables Tables { get; private set; }
    }

    public class SummaryInfo
    {
        public string ReportTitle { get; set; }
        public string ReportComments { get; set; }
    }

    public class Table
    {
        public Table() { Fields = new DatabaseFieldDefinitions(); LogOnInfo = new TableLogOnInfo(); }
        public TableLogOnInfo LogOnInfo { get; private set; }
        public string Name { get; set; }
        public string Location { get; set; }
        public DatabaseFieldDefinitions Fields { get; private set; }
    }

    public class ObjectFormat
    {
        public string CssClass { get; set; }
        public bool EnableSuppress { get; set; }
        public bool EnableCanGrow { get; set; }
        public Alignment HorizontalAlignment { get; set; }
    }

    public class Border
    {
        public LineStyle LeftLineStyle { get; set; }
        public LineStyle RightLineStyle { get; set; }
        public LineStyle TopLineStyle { get; set; }
        public LineStyle BottomLineStyle { get; set; }
    }

    public class ParameterFieldDefinition
    {
        public ParameterFieldDefinition() { DefaultValues = new ParameterValues(); }
        public string Name { get; set; }
        public string PromptText { get; set; }
        public FieldValueType ValueType { get; set; }
        public ParameterValues DefaultValues { get; private set; }
        public bool EnableAllowMultipleValue { get; set; }
        public DiscreteOrRangeKind DiscreteOrRangeKind { get; set; }
        public bool EnableAllowEditingDefaultValue { get; set; }
        public string EditMask { get; set; }
        public bool IsOptionalPrompt { get; set; }
        public object MaximumValue { get; set; }
        public object MinimumValue { get; set; }
    }

    public class Area
    {
        internal Area(string name, AreaSectionKind kind, bool suppress, bool hide)
        {
            Name = name;
            Kind = kind;
            AreaFormat = new AreaFormat { EnableSuppress = suppress, EnableHideForDrillDown = hide };
            Sections = new Sections();
        }
        public string Name { get; private set; }
        public AreaSectionKind Kind { get; private set; }
        public AreaFormat AreaFormat { get; private set; }
        public Sections Sections { get; private set; }
    }

    public class AreaFormat
    {
        public bool EnableSuppress { get; set; }
        public bool EnableHideForDrillDown { get; set; }
    }

    public class Section
    {
        internal Section(string name, AreaSectionKind kind, bool suppress, Color background)
        {
            Name = name;
            Kind = kind;
            SectionFormat = new SectionFormat { EnableSuppress = suppress, BackgroundColor = background };
            ReportObjects = new ReportObjects();
        }
        public string Name { get; private set; }
        public AreaSectionKind Kind { get; private set; }
        public SectionFormat SectionFormat { get; private set; }
        public ReportObjects ReportObjects { get; private set; }
    }

    public class SectionFormat
    {
        public bool EnableSuppress { get; set; }
        public Color BackgroundColor { get; set; }
    }

    public abstract class ReportObject
    {
        protected ReportObject() { ObjectFormat = new ObjectFormat(); Border = new Border(); }
        public string Name { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public ObjectFormat ObjectFormat { get; private set; }
        public Border Border { get; private set; }
        public abstract ReportObjectKind Kind { get; }
    }

    public class TextObject : ReportObject
    {
        public string Text { get; set; }
        public override ReportObjectKind Kind { get { return ReportObjectKind.TextObject; } }
    }

    public class FieldObject : ReportObject
    {
        public FieldObject() { FieldFormat = new FieldFormat(); }
        public FieldDefinition DataSource { get; set; }
        public FieldFormat FieldFormat { get; private set; }
        public Font Font { get; set; }
        public override ReportObjectKind Kind { get { return ReportObjectKind.FieldObject; } }
    }

    public class SubreportObject : ReportObject
    {
        private readonly ReportDocument m_owner;
        internal SubreportObject(ReportDocument owner) { m_owner = owner; }
        public string SubreportName { get; set; }
        public ReportDocument OpenSubreport(string subreportName) { return m_owner.OpenSubreport(subreportName); }
        public override ReportObjectKind Kind { get { return ReportObjectKind.SubreportObject; } }
    }

    public class FieldDefinition
    {
        public string Name { get; set; }
        public string FormulaName { get; set; }
        public FieldKind Kind { get; set; }
        public FieldValueType ValueType { get; set; }
    }

    public class FieldFormat
    {
        public DateFieldFormat DateFormat { get; set; }
        public TimeFieldFormat TimeFormat { get; set; }
        public DateTimeFieldFormat DateTimeFormat { get; set; }
    }

    public class DateFieldFormat
    {
        public YearFormat YearFormat { get; set; }
        public MonthFormat MonthFormat { get; set; }
        public DayFormat DayFormat { get; set; }
    }

    public class TimeFieldFormat
    {
        public HourFormat HourFormat { get; set; }
        public MinuteFormat MinuteFormat { get; set; }
        public SecondFormat SecondFormat { get; set; }
        public TimeBase TimeBase { get; set; }
        public AMPMFormat AMPMFormat { get; set; }
        public string AMString { get; set; }
        public string PMString { get; set; }
        public string HourMinuteSeparator { get; set; }
        public string MinuteSecondSeparator { get; set; }
    }

    public class DateTimeFieldFormat
    {
        public DateFieldFormat DateFormat { get; set; }
        public TimeFieldFormat TimeFormat { get; set; }
        public string DateTimeSeparator { get; set; }
    }

    public class EngineException : Exception
    {
        public EngineException(string message) : base(message) { }
    }

    public class LoadSaveReportException : EngineException
    {
        public LoadSaveReportException(string message) : base(message) { }
    }

    public class ParameterFieldCurrentValueException : EngineException
    {
        public ParameterFieldCurrentValueException(string message) : base(message) { }
    }
}

