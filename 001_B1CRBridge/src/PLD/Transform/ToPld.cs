/*
 * Converts a Crystal Reports document into PLD layout data: one RDOC header built from the page
 * setup, and one RITM for each report object named F_ followed by digits, gathered from the main
 * report and every subreport. Convert first reads page size and margins, then maps object names to
 * the Section named in their section's CssClass key-value string, then records table aliases per
 * document and turns the qualifying objects into items. Last, it numbers the items from 1 and
 * sizes the header's repeat-area count. Each item is filled from geometry, borders, fonts and
 * alignment, then from RITM properties named in its CssClass, then from its data-source keys.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

using System.Reflection;
using B1CRBridge.PLD.MetaData;
using B1CRBridge.PLD.Util;


namespace B1CRBridge.PLD.Transform
{
    public class ToPld
    {
        /// <summary>
        /// Built by InitReportHeader and read by InitRITM for margins and width, so it must exist
        /// before any item is built.
        /// </summary>
        RDOC reportHeader;
        public RDOC ReportHeader
        {
            get
            {
                return reportHeader;
            }
        }

        /// <summary>
        /// Accumulates items from every document processed and is never cleared, so calling Convert
        /// twice on one instance appends a second set and renumbers them all.
        /// </summary>
        public List<RITM> items = new List<RITM>();

        /// <summary>
        /// Maps each table alias to the table's Location for the document being looped;
        /// InitDataTable replaces it for each document.
        /// </summary>
        Dictionary<string, string> dataTable;

        Dictionary<int, int> applIDmap = new Dictionary<int, int>();

        /// <summary>
        /// Maps a report object name to the Section value found for its section; the first document
        /// and section that name an object keep it.
        /// </summary>
        Dictionary<string, string> defaultSectionInfo;

        public ToPld()
        {
        }

        /// <summary>
        /// Stamps one document code on every item, including subreport items, so it runs after
        /// conversion.
        /// </summary>
        private void SetReportCode(string docCode)
        {
            foreach (RITM item in this.items)
            {
                item.DocCode = docCode;
            }
        }

        /// <summary>
        /// Returns true when every character is 0-9; an empty string also returns true because the
        /// loop never runs.
        /// </summary>
        private bool IsDigital(string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                if (!FormartString.IsDigital(s[i]))
                {
                    return false;
                }
            }
            return true;
        }

        private RITM IsPLDItem(ReportObject obj)
        {
            RITM ritm = null;
            String name = obj.Name;
            // Only names of the form F_ plus digits become items: "F_12" gives ApplID 12 and
            // FieldId "F_012", and any other object is skipped. A digit run too long for int makes
            // int.Parse throw.
            if (name.StartsWith("F_") && IsDigital(name.Substring(2)))
            {
                ritm = new RITM();
                ritm.ApplID = int.Parse(name.Substring(2));
                ritm.FieldId = GetFieldId(ritm.ApplID);
                return ritm;
            }
            return null;
        }

        internal static string GetFieldId(int applId)
        {
            // Ids below 1000 are padded to exactly three digits: 7 becomes "000007", whose last
            // three characters give "F_007", while 1234 stays "F_1234".
            if (applId < 1000)
            {
                // For compatible with B1_EXT_DATASRC_ZERO_PADDING=1
                string num5 = "00000" + applId;
                return "F_" + num5.Substring(num5.Length - 3, 3);
            }
            return "F_" + applId;
        }

        private bool IsSectionItem(ConnectionString config)
        {
            String type = config["Type"];
            if (type == null)
            {
                return false;
            }
            int sectionType = StringUtil.ToInt(type);
            return sectionType >= 1 && sectionType <= 7;
        }

        private void InitRITMFromCSS(RITM item, ConnectionString config)
        {
            // Copies every public RITM property whose name appears as a key in the class string.
            // String properties get the text as is, int properties go through StringUtil.ToInt (0
            // on bad text), and properties of other types are ignored.
            PropertyInfo[] pInfos = typeof(RITM).GetProperties();
            string value;
            foreach (PropertyInfo pInfo in pInfos)
            {
                value = config[pInfo.Name];
                if (value != null)
                {
                    if (pInfo.PropertyType == typeof(string))
                    {
                        pInfo.SetValue(item, value, null);
                    }
                    else if (pInfo.PropertyType == typeof(int))
                    {
                        pInfo.SetValue(item, StringUtil.ToInt(value), null);
                    }
                }
            }
        }

        private void InitRITM(RITM item, ReportObject obj)
        {
            // The object's CssClass holds key="value"; pairs, which drive section detection,
            // default placement and the overrides below.
            ConnectionString css = new ConnectionString();
            css.StringLine = obj.ObjectFormat.CssClass;
            string Section = css["Section"];

            if (IsSectionItem(css)) //band section or database group section
            {
                // A section item with a Section key spans the printable page width: a page width
                // of 612 with margins of 72 and 72 gives Width 468, starting at ItemLeft 72.
                if (Section != null)
                {
                    item.ContIndex = SectionSuffix.GetRepeatAreaIndex(Section);
                    item.ItemIndex = item.ContIndex;
                    item.Container = 0;
                    item.ItemLeft = this.reportHeader.LMargin;
                    item.Width = this.reportHeader.Width - this.reportHeader.LMargin - this.reportHeader.RMargin;
                }
            }
            else // defined by user
            { // the report item
                // An object with suppression enabled is marked VISIBLE "N"; all others get "Y".
                item.VISIBLE = obj.ObjectFormat.EnableSuppress ? "N" : "Y";

                // Each side counts as 1 when any line style is drawn and 0 for NoLine, and these
                // counts feed the position and size arithmetic.
                item.LeftLine = (obj.Border.LeftLineStyle == LineStyle.NoLine) ? 0 : 1;
                item.RightLine = (obj.Border.RightLineStyle == LineStyle.NoLine) ? 0 : 1;
                item.TopLine = (obj.Border.TopLineStyle == LineStyle.NoLine) ? 0 : 1;
                item.BottomLine = (obj.Border.BottomLineStyle == LineStyle.NoLine) ? 0 : 1;

                // A drawn left or top line moves the position out by 40 before dividing by 20, so
                // Left 100 with a left line gives (100-40)/20 = 3.
                item.ItemLeft = (obj.Left - item.LeftLine * 40) / 20;
                item.ItemTop = (obj.Top - item.TopLine * 40) / 20;

                //if border is not set, the left border will overlap the left margin
                item.ItemLeft = item.ItemLeft < 0 ? 0 : item.ItemLeft;
                // ItemTop is clamped the same way: Top 20 with a top line gives (20-40)/20 = -1,
                // which becomes 0.
                item.ItemTop = item.ItemTop < 0 ? 0 : item.ItemTop;

                // Placement falls back to the section-wide Section from InitDefaultSections and
                // then to "RAD0", so every user item gets a container and a repeat index.
                if (Section == null && defaultSectionInfo.ContainsKey(obj.Name))
                {
                    Section = defaultSectionInfo[obj.Name];
                }

                if (Section == null)
                {
                    Section = "RAD0";
                }

                item.Container = SectionSuffix.ToPLDContainer(Section);
                item.ContIndex = SectionSuffix.GetRepeatAreaIndex(Section);
            }

            // Width and height grow by 2 units per drawn side. For example Width 2000 with both
            // side lines gives (2000+80)/20 = 104. A section item keeps its printable width.
            if (!IsSectionItem(css) || Section == null)
                item.Width = (obj.Width + 40 * (item.LeftLine + item.RightLine)) / 20;
            // Height is recomputed here for every item, section items included.
            item.Height = (obj.Height + 40 * (item.TopLine + item.BottomLine)) / 20;

            // Items in containers 4 and 5 never get the can-grow settings, even when the object
            // can grow.
            bool ExcludeFromCanGrow =
                item.Container == 4 ||
                item.Container == 5;
                
            if (obj.ObjectFormat.EnableCanGrow && !ExcludeFromCanGrow)
            {
                item.WRAP = 2;
                item.HightAdjst = "Y";
            }

            // Right maps to 1 and horizontal center to 3; every other alignment, left and
            // justified included, maps to 2.
            switch (obj.ObjectFormat.HorizontalAlignment)
            {
                case Alignment.RightAlign:
                    item.Justific = 1;
                    break;
                case Alignment.HorizontalCenterAlign:
                    item.Justific = 3;
                    break;
                default:
                    item.Justific = 2;
                    break;
            }

            // Runs after the layout values above, so a class-string key that names an RITM
            // property overwrites the computed value.
            InitRITMFromCSS(item, css);

            String DataFileName = css["FileName"];
            String FieldNumber = css["VarNum"];
            string Formula = css["Formula"];
            // The data-source keys are checked after the property copy and win in this order:
            // FileName gives 3, otherwise VarNum gives 2, otherwise Formula gives 4 and sets
            // ItemStr to the formula text. With none of them, DataSource keeps its earlier value.
            if (DataFileName != null)
            {
                item.DataSource = 3;
            }
            else if (FieldNumber != null)
            {
                item.DataSource = 2;//Set Variables
            }
            else if (Formula != null)
            {
                item.DataSource = 4;//formula
                item.ItemStr = Formula;
            }
        }

        private void InitReportHeader(ReportDocument reportDocument)
        {
            reportHeader = new RDOC();

            // Every page measurement is divided by 20 using integer division. Width adds both
            // margins to the content width, so margins of 1440 and 1440 with content 9360 give
            // (1440+1440+9360)/20 = 612.
            reportHeader.LMargin = reportDocument.PrintOptions.PageMargins.leftMargin / 20;
            reportHeader.RMargin = reportDocument.PrintOptions.PageMargins.rightMargin / 20;
            reportHeader.TMargin = reportDocument.PrintOptions.PageMargins.topMargin / 20;
            reportHeader.BMargin = reportDocument.PrintOptions.PageMargins.bottomMargin / 20;
            reportHeader.Oreint = (reportDocument.PrintOptions.PaperOrientation == PaperOrientation.Landscape ? "L" : "P");
            reportHeader.Width = (reportDocument.PrintOptions.PageMargins.leftMargin + reportDocument.PrintOptions.PageMargins.rightMargin
                + reportDocument.PrintOptions.PageContentWidth) / 20;
            reportHeader.Height = (reportDocument.PrintOptions.PageContentHeight + reportDocument.PrintOptions.PageMargins.topMargin +
                reportDocument.PrintOptions.PageMargins.bottomMargin) / 20;

            // Only A4, A3, Executive and Letter are named; any other paper size is recorded as
            // "A4".
            switch (reportDocument.PrintOptions.PaperSize)
            {
                case PaperSize.PaperA4:
                    reportHeader.PaperSize = "A4";
                    break;
                case PaperSize.PaperA3:
                    reportHeader.PaperSize = "A3";
                    break;
                case PaperSize.PaperExecutive:
                    reportHeader.PaperSize = "Executive";
                    break;
                case PaperSize.PaperLetter:
                    reportHeader.PaperSize = "Letter";
                    break;
                default:
                    reportHeader.PaperSize = "A4";
                    break;
            }    
        }

        private void PostInitReportHeader(ReportDocument reportDocument)
        {
            // NumRepArs grows to the largest ContIndex plus one and never drops below its prior
            // value; items with ContIndex 0 and 2 lift it to at least 3.
            foreach (RITM item in this.items)
            {
                if (item.ContIndex >= reportHeader.NumRepArs)
                {
                    reportHeader.NumRepArs = item.ContIndex + 1;
                }
            }
        }

        private void InitCommonFieldObject(FieldObject fldObj, RITM item)
        {
            // The font size is cast to int, so 9.5 becomes 9.
            item.FontSize = (int)fldObj.Font.Size;
            item.FontName = fldObj.Font.Name;
            // Style flags are added onto TextStyle (bold 1, italic 2, underline 4, strikeout 8),
            // so bold plus underline adds 5.
            if (fldObj.Font.Bold)
            {
                 item.TextStyle +=  1;   
            }
            if (fldObj.Font.Italic)
            {
                item.TextStyle +=  2;
            }
            if (fldObj.Font.Underline)
            {
                item.TextStyle +=  4;
            }
            if (fldObj.Font.Strikeout)
            {
                item.TextStyle +=  8;
            }
        }

        private void InitDatabaseField(RITM item, FieldObject fldObj)
        {
            // The alias is the text between the opening brace and the first dot, so "{T1.Field}"
            // gives "T1"; a formula name without a dot makes Substring throw.
            String formulaName = fldObj.DataSource.FormulaName; // like this {Table.Field}
            String alias = formulaName.Substring(1, formulaName.IndexOf('.') - 1);
            String section = DataSource.GetSectionCode(alias);

            // When DataSource.GetSectionCode returns a code, the item takes that code's container
            // and repeat index.
            if (section != null)
            {
                item.Container = SectionSuffix.ToPLDContainer(section);
                item.ContIndex = SectionSuffix.GetRepeatAreaIndex(section);
            }

            // Database fields use DataSource 3 with the table's internal name and the field name;
            // InitRITM later applies the class-string keys on top.
            item.DataSource = 3;
            item.FileName = GetInternalTableName(alias);
            item.FieldNum = fldObj.DataSource.Name;
        }

        private void LoopDocument(ReportDocument reportDocument)
        {
            SCRCollection scrc = reportDocument.ReportDefinition.ReportObjects;
            foreach (ReportObject obj in (SCRCollection)scrc)
            {
                // Objects not named F_ plus digits yield null and are skipped. Items keep
                // report-object order, with the main report first.
                RITM item = this.IsPLDItem(obj);
                if (item != null)
                {
                    if (obj.Kind == ReportObjectKind.FieldObject)
                    {
                        FieldObject fldObj = (FieldObject)obj;
                        // Field objects get their font data before InitRITM runs, so CssClass keys
                        // applied there can still override font properties.
                        InitCommonFieldObject(fldObj, item);
                        if (fldObj.DataSource.Kind == FieldKind.DatabaseField)
                        {
                            InitDatabaseField(item, fldObj);
                        }
                    }
                    InitRITM(item, obj);
                    items.Add(item);
                }
            }
        }

        private String GetInternalTableName(String alias)
        {
            // Drops the first four characters of the alias's Location; an alias missing from the
            // current document throws KeyNotFoundException.
            return dataTable[alias].Substring(4);
        }

        //it's possible that different report has the same table alias
        //with different table, in this case, the last one's arguements
        //will be used to convert the report!
        private void InitDataTable(ReportDocument reportDocument)
        {
            // Rebuilt for each document so aliases resolve against that document's own tables; Add
            // throws ArgumentException if two tables in one document share a name.
            dataTable = new Dictionary<string, string>();
            foreach (Table table in reportDocument.Database.Tables)
            {
                //the dataTable contains the mapping of alias and internal table name
                //inside the report document
                dataTable.Add(table.Name, table.Location);
            }
        }

        private void InitDefaultSections(ReportDocument reportDocument)
        {
            defaultSectionInfo = new Dictionary<string, string>();
            // The main report comes first, so its sections claim shared object names before the
            // subreports do.
            List<ReportDocument> lDoc = CrystalReportUtil.GetAllReportDocument(reportDocument);
            foreach (ReportDocument doc in lDoc)
            {
                // Enumerate sections
                foreach (Section section in doc.ReportDefinition.Sections)
                {
                    // Enumerate object
                    String docName = null;
                    // The section's name comes from the first object whose CssClass has a Section
                    // key; a section with no such object leaves its objects unmapped.
                    foreach (ReportObject robj in section.ReportObjects)
                    {

                        ConnectionString css = new ConnectionString();
                        css.StringLine = robj.ObjectFormat.CssClass;

                        docName = css["Section"];
                        if (docName != null)
                        {
                            break;
                        }
                    }

                    if (docName != null)
                    {
                        foreach (ReportObject robj in section.ReportObjects)
                        {
                            // 1. If the object belongs to any section, means it is an ordinary report
                            // object; it can be a linked object, but the lib will know how to identify it 
                            // 
                            // 2.If it doesn't belong to any section, then the object is for repeating band,
                            // and it can be common object in the report

                            string objName = robj.Name;
                            // An object name that is already mapped keeps its first section.
                            if (!defaultSectionInfo.ContainsKey(objName))
                            {
                                defaultSectionInfo.Add(objName, docName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The order of steps matters. The header must exist before items read its margins, and
        /// default sections must be gathered before any item looks them up. Ids then run 1..n
        /// across all documents, and the repeat-area count is fixed last, once every ContIndex is
        /// known.
        /// </summary>
        public void Convert(ReportDocument reportDocument)
        {
            // instantiate the report header
            InitReportHeader(reportDocument);

            InitDefaultSections(reportDocument);

            List<ReportDocument> lDoc = CrystalReportUtil.GetAllReportDocument(reportDocument);
            foreach (ReportDocument doc in lDoc)
            {
                InitDataTable(doc);
                LoopDocument(doc);
            }

            int itemId = 0;
            foreach (RITM item in this.items)
            {
                itemId++;   // 1..
                item.ItemId = itemId;
            }

            PostInitReportHeader(reportDocument);
        }

        /// <summary>
        /// Loads the .rpt file from disk, converts it and stamps docCode on every item; only the
        /// items are returned, not the header built along the way.
        /// </summary>
        public static List<RITM> Convert(string rptFileName, string docCode)
        {
            ToPld toPld = new ToPld();
            ReportDocument reportDoc = new ReportDocument();
            reportDoc.Load(rptFileName);
            toPld.Convert(reportDoc);
            toPld.SetReportCode(docCode);
            return toPld.items;
        }
    }
}
