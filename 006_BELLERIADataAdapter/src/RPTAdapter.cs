/*
 * Loads Crystal Reports documents and either exports their data or turns their layout into a tree
 * of ReportNode objects. Data goes out as tab-separated text in a temp file or as an XML stream.
 * GetRPTTree walks the report's areas in order, and a stack of open groups decides where each
 * area's node is attached. ConstructArea builds each node together with its sections, text
 * objects, fields and subreports, and subreports recurse back into GetRPTTree. Each public entry
 * point loads its own ReportDocument and closes and disposes it in a finally block.
 */
using System;
using System.Collections.Generic;
using BELLERIA.Data.Adapter;
using CrystalDecisions.CrystalReports.Engine;
using System.IO;
using System.Xml;
using CrystalDecisions.Shared;
using System.Xml.Serialization;
using BELLERIA.Data.Adapter.CrystalReport2008;
using FieldValueType = BELLERIA.Data.Adapter.CrystalReport2008.FieldValueType;

namespace BELLERIA.Data.Adapter
{
    public partial class RPTAdapter
    {
        /// <summary>
        /// Loads the file into a new ReportDocument that the caller owns and must Close and
        /// Dispose, as every public caller here does; a load failure passes straight through.
        /// </summary>
        private static ReportDocument GetReport(string strRptPath)
        {
            try
            {
                ReportDocument rd = new ReportDocument();
                rd.Load(strRptPath);
                return rd;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the path of a new temp file holding the report's data as tab-separated text; the
        /// caller owns that file and must delete it.
        /// </summary>
        public static string Export2TXTDefaultFormat(string strRptPath, bool generateDummyData)
        {
            string strXMLFile;
            ReportDocument rd = null;
            try
            {
                rd = GetReport(strRptPath);

                // Dummy data is switched on only when the report has no saved data and the caller
                // asked for it, so saved data is always preferred.
                if (!rd.HasSavedData)
                {
                    if (generateDummyData) {
                        rd.ReportOptions.EnableUseDummyData = true;
                    }
                }
                
                // A GUID file name keeps concurrent exports from colliding in the shared temp
                // folder.
                strXMLFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".txt");
                rd.ExportToDisk(ExportFormatType.TabSeperatedText, strXMLFile);
            }
            catch (IOException ioex) {
                throw ioex;
            }
            catch (ParameterFieldCurrentValueException) {
                // A report that needs parameter values cannot be exported unattended, so this is
                // reported as having no data.
                throw new RPTNoDataException();
            }
            catch (Exception)
            {
                // Any other export failure is also reported as no data, so only IOException
                // reaches the caller with its own type.
                throw new RPTNoDataException();
            }
            finally
            {
                // rd is still null when GetReport threw, so there is nothing to release.
                if (rd != null) {
                    rd.Close();
                    rd.Dispose();
                }
            }
            return strXMLFile;
        }

        /// <summary>
        /// Works like Export2TXTDefaultFormat but returns the XML export as a stream, and the
        /// caller must dispose it.
        /// </summary>
        public static Stream Export2XMLDefaultFormat(string strRptPath, bool generateDummyData)
        {
            ReportDocument rd = null;
            try
            {
                rd = GetReport(strRptPath);

                if (!rd.HasSavedData) {
                    if (generateDummyData) {
                        rd.ReportOptions.EnableUseDummyData = true;
                    }
                }
                
                Stream s = rd.ExportToStream(ExportFormatType.Xml);
                // Rewinds the stream so that the caller reads the export from its first byte.
                s.Seek(0, SeekOrigin.Begin);
                return s;
            }
            catch (IOException ioex) {
                throw ioex;
            }
            catch (ParameterFieldCurrentValueException) {
                throw new RPTNoDataException();
            }
            catch (Exception)
            {
                throw new RPTNoDataException();
            }
            finally
            {
                if (rd != null) {
                    rd.Close();
                    rd.Dispose();
                }
            }
        }

        /// <summary>
        /// Builds the full layout tree of a report file under a new Report root and records whether
        /// the file carries saved data.
        /// </summary>
        public static BELLERIA.Data.Adapter.CrystalReport2008.Report GetRPTTree(string strRptPath)
        {
            // The load happens outside the try, so a missing or unreadable file raises the
            // loader's own exception and not a tree-parsing one.
            ReportDocument rd = GetReport(strRptPath);
            try
            {
                BELLERIA.Data.Adapter.CrystalReport2008.Report rn = new BELLERIA.Data.Adapter.CrystalReport2008.Report();
                GetRPTTree(rd, rn);
                rn.HasSampleData = rd.HasSavedData;
                return rn;
            }
            finally
            {
                rd.Close();
                rd.Dispose();
            }
        }
        
        /// <summary>
        /// Adds one node per kept area of rdoc under parent, nesting group contents inside their
        /// group. ConstructSubReport calls this again with a subreport document and node, so the
        /// recursion follows the subreport depth.
        /// </summary>
        public static void GetRPTTree(ReportDocument rdoc, ReportNode parent)
        {
            ReportNode currentNode = parent;
            try {
                // The top of the stack is always the node that the next area attaches to: the
                // root, or the innermost group that is still open.
                Stack<ReportNode> parentNodeStack = new Stack<ReportNode>();
                parentNodeStack.Push(currentNode);

                // The counter is never reset, so groups are numbered 0, 1, 2… in the order their
                // headers appear in the report.
                int groupLevel = 0;
                foreach (Area area in rdoc.ReportDefinition.Areas) {

                    string s = string.Format("{0}:{1} is {2}", "Area", area.Name, area.Kind);
                    ReportNode n = ConstructArea(parentNodeStack.Peek(), area);
                    if (n is ReportGroup) {
                        (n as ReportGroup).Level = groupLevel++;
                    }
                    // Trace for the areas ReportHeader, GroupHeader1, GroupHeader2, Detail,
                    // GroupFooter2, GroupFooter1 and ReportFooter. Group1 (level 0) goes under the
                    // root and is pushed. Group2 (level 1) goes under Group1 and is pushed. Detail
                    // and GroupFooter2 go under Group2, and then Group2 is popped. GroupFooter1
                    // goes under Group1, and then Group1 is popped. ReportFooter goes under the
                    // root.
                    UpdateStack(parentNodeStack, area.Kind, n);
                }
            } catch (IOException ioex) {
                throw ioex;
            }
            catch (ParameterFieldCurrentValueException) {
                throw new RPTNoDataException();
            }
            catch (Exception ex) {
                // Any other failure during the walk is wrapped, with the cause kept as the inner
                // exception.
                throw new RPTTreeParsingException(ex);
            }
        }

        private static void UpdateStack(Stack<ReportNode> stack, AreaSectionKind areaKind, ReportNode n)
        {
            // The pop keys on the area kind and not on the node, so a group is closed even when
            // its footer was hidden and ConstructArea returned null for it.
            if (areaKind == AreaSectionKind.GroupFooter)
            {
                if (stack.Count > 0) {
                    stack.Pop();
                }
            } else {
                // Only group nodes open a new nesting level; null results from dropped areas leave
                // the stack as it is.
                if (n != null && n.Type == ReportNodeType.Group) {
                    stack.Push(n);
                }
            }
        }
        
        /// <summary>
        /// Builds the node for one area and attaches it under parent. It returns the new node, or
        /// the new group wrapper when the area is a group header. It returns null when the area is
        /// dropped.
        /// </summary>
        private static ReportNode ConstructArea(ReportNode parent, Area area)
        {
            bool needSkip = false;
            // Kinds not tested below stay Unknown; they are dropped if CreateNode gives no node
            // for that type.
            ReportNodeType nodeType = ReportNodeType.Unknown;
            if (area.Kind == AreaSectionKind.ReportHeader) { //Header
                // A report header that is hidden or suppressed is dropped with its contents,
                // because it produces no rows.
                if (area.AreaFormat.EnableHideForDrillDown || area.AreaFormat.EnableSuppress) {
                    return null;
                }
                nodeType = ReportNodeType.ReportHeader;
            }
            else if (area.Kind == AreaSectionKind.ReportFooter) {
                if (area.AreaFormat.EnableHideForDrillDown || area.AreaFormat.EnableSuppress) {
                    return null;
                }
                nodeType = ReportNodeType.ReportFooter;
            }
            else if (area.Kind == AreaSectionKind.PageHeader) { // PageHeader
                // Page headers and page footers never appear in the tree, whatever their format.
                return null;
            }
            else if (area.Kind == AreaSectionKind.PageFooter) { // PageFooter
                return null;
            }
            else if (area.Kind == AreaSectionKind.Detail)
            {  // Detail
                if (area.AreaFormat.EnableHideForDrillDown || area.AreaFormat.EnableSuppress)
                {
                    return null;
                }
                nodeType = ReportNodeType.Detail;
            }
            else if (area.Kind == AreaSectionKind.GroupFooter)
            {  //Group foot
                if (area.AreaFormat.EnableHideForDrillDown || area.AreaFormat.EnableSuppress) {
                    // A hidden group footer sets a skip flag and does not return early, so the
                    // code runs on consistently with the group header case.
                    needSkip = true;
                }
                nodeType = ReportNodeType.GroupFooter;
            }
            else if (area.Kind == AreaSectionKind.GroupHeader)
            {  //Group head
                if (area.AreaFormat.EnableHideForDrillDown || area.AreaFormat.EnableSuppress)
                {
                    // A hidden group header still gets its Group wrapper below, so the stack
                    // nesting stays balanced with the footer's pop; only the header node itself is
                    // left out.
                    needSkip = true;
                }
                nodeType = ReportNodeType.GroupHeader;
            }

            ReportNode current = null;
            try {
                ReportNode childNode = null;
                if (!needSkip) {
                    childNode = ReportNode.CreateNode(nodeType);
                    // If the factory has no node for this type, the whole area is dropped.
                    if (childNode == null) {
                        return null;
                    }
                    childNode.Name = area.Name;
                    
                    current = childNode;
                }

                ReportNode groupNode = parent;

                // A group header opens a new Group node under parent, and the header becomes that
                // group's first child. The group is returned so that GetRPTTree numbers it and
                // pushes it.
                if (nodeType == ReportNodeType.GroupHeader) {
                    groupNode = ReportNode.CreateNode(ReportNodeType.Group);
                    parent._childs.Add(groupNode);
                    
                    current = groupNode;
                }
                
                if (!needSkip) {
                    groupNode._childs.Add(childNode);

                    ReportNode realNode = childNode;
                    // When the created node is a Page or Group container, its sections go to that
                    // container's first child and not to the container itself.
                    if (childNode.Type == ReportNodeType.Page || childNode.Type == ReportNodeType.Group) {
                        realNode = childNode._childs[0];
                    }

                    for (int i = 0; i < area.Sections.Count; i++) {
                        Section section = area.Sections[i];

                        // A section whose background colour equals this exact value turns on a
                        // placeholder flag. For a group header the flag goes on the header's
                        // Parent, and for a detail area it goes on the detail node itself.
                        if (section.SectionFormat.BackgroundColor == System.Drawing.Color.FromArgb(60, 0, 90)) {
                            if (realNode.Type == ReportNodeType.GroupHeader) {
                                childNode.Parent.IsPlaceHolder = true;
                            }
                            else if (realNode.Type == ReportNodeType.Detail) {
                                childNode.IsPlaceHolder = true;
                            }
                        }

                        string sec = string.Format("\t{0}:{1} is {2}", "Section", section.Name, section.Kind);
                        // Suppressed sections get no node, but the index i still counts them. With
                        // three sections and the middle one suppressed, the kept nodes are
                        // numbered 0 and 2, each with a TotalSectionNumber of 3.
                        if (!section.SectionFormat.EnableSuppress) {
                            ReportSection sn = (ReportNode.CreateNode(ReportNodeType.Section) as ReportSection);
                            sn.TotalSectionNumber = area.Sections.Count;
                            sn.SectionNumber = i;
                            realNode._childs.Add(sn);
                            foreach (ReportObject ro in section.ReportObjects) {
                                string strProps = string.Format("\t\t{0}:{1} is {2}", "ReportObject", ro.Name, ro.Kind);

                                if (ro is FieldObject) {
                                    FieldObject fr = ro as FieldObject;
                                    ConstructField(sn, fr);
                                }
                                else if (ro is SubreportObject) {
                                    SubreportObject sro = ro as SubreportObject;
                                    ConstructSubReport(sn, sro);
                                }
                                else if (ro is TextObject) {
                                    TextObject to = ro as TextObject;
                                    // Text objects whose trimmed name ends with the FLAGEND marker
                                    // are left out of the tree; all other text objects keep their
                                    // name and text.
                                    if (!to.Name.Trim().EndsWith(PreDefinedValues.FLAGEND)) {
                                        ReportTextObject rto = new ReportTextObject();
                                        rto.Name = to.Name;
                                        rto.Text = to.Text;

                                        sn._childs.Add(rto);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch {
                // A failure reaches GetRPTTree, which reports the tree as unreadable.
                throw;
            }
            
            // This can be null when no child node was created, for example for a hidden group
            // footer.
            return current;
        }

        /// <summary>
        /// Sets the field's FormatString, and for time values its ExtraFormatInfo, from the Crystal
        /// field format. Fields without a data source keep their values unchanged, and other value
        /// types get no format string.
        /// </summary>
        private static void ConvertFieldFormatString(ReportField fn, FieldObject fieldObj)
        {
            if (fieldObj.DataSource == null) {
                return;
            }

            ExtraDateTimeFormatInfo info;
            switch (fn.ValueType) {
                case FieldValueType.Date:
                    fn.FormatString = ConvertDateFormatString(fieldObj.FieldFormat.DateFormat);
                    break;
                case FieldValueType.Time:
                    fn.FormatString = ConvertTimeFormatString(fieldObj.FieldFormat.TimeFormat, out info);
                    fn.ExtraFormatInfo = info;
                    break;
                case FieldValueType.DateTime:
                    // The date part, the quoted separator and the time part are joined into one
                    // string. For example "yyyyMMdd", a separator of " " and "HH':'mm" give
                    // "yyyyMMdd' 'HH':'mm".
                    fn.FormatString = string.Format("{0}'{1}'{2}", 
                        ConvertDateFormatString(fieldObj.FieldFormat.DateTimeFormat.DateFormat),
                        fieldObj.FieldFormat.DateTimeFormat.DateTimeSeparator,
                        ConvertTimeFormatString(fieldObj.FieldFormat.DateTimeFormat.TimeFormat, out info));
                    fn.ExtraFormatInfo = info;
                    break;
            }
        }

        /// <summary>
        /// Maps the year, month and day settings to .NET custom specifiers. A null format gives an
        /// empty string, and enum values not listed give "".
        /// </summary>
        private static string ConvertDateFormatString(DateFieldFormat format)
        {
            if (format == null) {
                return string.Empty;
            }

            string year;
            switch (format.YearFormat) {
                case YearFormat.LongYear:
                    year = "yyyy";
                    break;
                case YearFormat.ShortYear:
                    year = "yy";
                    break;
                case YearFormat.NoYear:
                    year = "";
                    break;
                default:
                    year = "";
                    break;
            }
            string month;
            switch (format.MonthFormat) {
                case MonthFormat.LeadingZeroNumericMonth:
                    month = "MM";
                    break;
                case MonthFormat.NumericMonth:
                    month = "M";
                    break;
                case MonthFormat.LongMonth:
                    month = "MMMM";
                    break;
                case MonthFormat.ShortMonth:
                    month = "MMM";
                    break;
                case MonthFormat.NoMonth:
                    month = "";
                    break;
                default:
                    month = "";
                    break;
            }
            string day;
            switch (format.DayFormat) {
                case DayFormat.LeadingZeroNumericDay:
                    day = "dd";
                    break;
                case DayFormat.NumericDay:
                    day = "d";
                    break;
                case DayFormat.NoDay:
                    day = "";
                    break;
                default:
                    day = "";
                    break;
            }

            // The parts are joined in year-month-day order with no separators. For example
            // LongYear, LeadingZeroNumericMonth and LeadingZeroNumericDay give "yyyyMMdd", and
            // NoYear with NumericMonth and NumericDay gives "Md".
            return string.Format("{0}{1}{2}", year, month, day);
        }

        /// <summary>
        /// Maps the hour, minute and second settings to .NET specifiers and returns the AM and PM
        /// strings through extraInfo. extraInfo is always assigned, even for a null format.
        /// </summary>
        private static string ConvertTimeFormatString(TimeFieldFormat format, out BELLERIA.Data.Adapter.CrystalReport2008.ExtraDateTimeFormatInfo extraInfo)
        {
            if (format == null) {
                extraInfo = new ExtraDateTimeFormatInfo("", "");
                return string.Empty;
            }
            

            string hour;
            switch (format.HourFormat) {
                case HourFormat.NumericHour:
                    // TimeBase picks the clock: a TwelveHour base gives "hh" or "h", and any other
                    // base gives the 24-hour "HH" or "H".
                    hour = (format.TimeBase == TimeBase.TwelveHour ? "hh" : "HH");
                    break;
                case HourFormat.NumericHourNoLeadingZero:
                    hour = (format.TimeBase == TimeBase.TwelveHour ? "h" : "H");
                    break;
                case HourFormat.NoHour:
                    hour = "";
                    break;
                default:
                    hour = "";
                    break;
            }

            string minute;
            switch (format.MinuteFormat) {
                case MinuteFormat.NumericMinute:
                    minute = "mm";
                    break;
                case MinuteFormat.NumericMinuteNoLeadingZero:
                    minute = "m";
                    break;
                case MinuteFormat.NoMinute:
                    minute = "";
                    break;
                default:
                    minute = "";
                    break;
            }

            string second;
            switch (format.SecondFormat) {
                case SecondFormat.NumericSecond:
                    second = "ss";
                    break;
                case SecondFormat.NumericSecondNoLeadingZero:
                    second = "s";
                    break;
                case SecondFormat.NoSecond:
                    second = "";
                    break;
                default:
                    second = "";
                    break;
            }

            // The separators are quoted so that .NET prints them literally. For example a
            // twelve-hour base with ":" separators gives "hh':'mm':'ss".
            string timeFormat = string.Format("{0}'{1}'{2}'{3}'{4}", hour, format.HourMinuteSeparator, minute, format.MinuteSecondSeparator, second);
            // The AM/PM designator "tt" is only added for a twelve-hour base, after or before the
            // time as AMPMFormat says.
            if (format.TimeBase == TimeBase.TwelveHour) {
                switch (format.AMPMFormat)
                {
                    case AMPMFormat.AmPmAfter:
                        timeFormat = timeFormat + string.Format(" tt", format.AMString);
                        break;
                    case AMPMFormat.AmPmBefore:
                        timeFormat = string.Format(" tt", format.AMString) + timeFormat;
                        break;
                    default:
                        break;
                }
            }

            extraInfo = new ExtraDateTimeFormatInfo(format.AMString, format.PMString);
            return timeFormat;
        }

        /// <summary>
        /// Parses an embedded subreport into its own subtree under a ReportSubReport node named
        /// after the subreport object.
        /// </summary>
        private static void ConstructSubReport(ReportNode parent, SubreportObject subObj)
        {
            BELLERIA.Data.Adapter.CrystalReport2008.ReportSubReport subnode = new BELLERIA.Data.Adapter.CrystalReport2008.ReportSubReport();
            try
            {
                ReportDocument crReportDocument = subObj.OpenSubreport(subObj.SubreportName);
                // The recursion builds the subtree from the subreport's own areas, using its own
                // stack and group counter.
                GetRPTTree(crReportDocument, subnode);
                subnode.Name = subObj.Name;
                // The node is attached only after its subtree was built, so a failure leaves no
                // partial subreport in parent.
                parent._childs.Add(subnode);
            }
            catch (Exception ex) {
                throw ex;
            }
        }
    }
}
