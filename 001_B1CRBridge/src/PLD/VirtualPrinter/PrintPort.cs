/*
 * Captures the values Crystal Reports hands out while printing and stores them line by line in an
 * in-memory DataSet table named PLD__ITEMS. Load must run first. It converts the report with
 * ToPld, keeps its item list and header, and adds one typed column for each field of the items
 * table in every ReportDocument found. Printing then calls ReportStart once, and for each line
 * calls ReportLineStart, ReportData and ReportLineEnd. These calls share the current section, the
 * per-section line counter and the running order. ReportEnd then spreads values found in only one
 * header or footer row across those rows, and ExportXML writes the captured data.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using B1CRBridge.PLD.VirtualTable;
using System.Data;
using B1CRBridge.PLD.Transform;

namespace B1CRBridge.PLD.VirtualPrinter
{
    /// <summary>
    /// 捕获crystalreport的输出
    /// </summary>
    public class PrintPort
    {
        /// <summary>
        /// Created only by Load. Every method that writes rows uses it, so calling any of them
        /// before Load throws a null reference exception.
        /// </summary>
        private VTable itemTable;
        private DataSet dataSet;
        /// <summary>
        /// Null until the first ReportLineStart, and while it is null ReportData drops its values.
        /// </summary>
        private string currentSection;
        /// <summary>
        /// Line number within the current section, restarted at 1 when the section code changes.
        /// </summary>
        private int line = 0;
        /// <summary>
        /// Running row number across all sections, reset to 0 only by ReportStart.
        /// </summary>
        private int order = 0;

        public List<MetaData.RITM> itemsList;
        public MetaData.RDOC ReportHeader;

        private Dictionary<string, PrintData> reportHeaderFooterCrack = new Dictionary<string, PrintData>();

        public PrintPort()
        {            
        }

        /// <summary>
        /// 装载
        /// </summary>
        /// <param name="reportDocument"></param>
        public void Load(ReportDocument reportDocument)
        {
            //Transform crystalreport to pld
            ToPld conver = new ToPld();
            conver.Convert(reportDocument);
            itemsList = conver.items;
            ReportHeader = conver.ReportHeader;
            

            //建立虚拟数据表
            dataSet = new DataSet();
            itemTable = new VTable(dataSet, "PLD__ITEMS");            

            //找到所有相关的DataTable
            List<ReportDocument> drList = CrystalReportUtil.GetAllReportDocument(reportDocument);
            foreach (ReportDocument tempReportDocument in drList)
            {
                foreach (Table t in tempReportDocument.Database.Tables)
                {
                    // Only the items table, by location or by alias, passes this test; every other
                    // table is skipped.
                    if (t.Location != "PLD__ITEMS" && t.Name != "PLD__ITEMS")
                        continue;

                    string tableName = t.Location;
                    foreach (FieldDefinition f in t.Fields)
                    {
                        //crystalreport中数据类型，对应DataTable中的类型                        
                        string colName = f.Name;
                        switch (f.ValueType)
                        {
                            case FieldValueType.NumberField:
                                itemTable.AddColumn(colName, typeof(decimal));
                                break;
                            case FieldValueType.StringField:
                                //文本需要特别标记（表示此项需要显示符号）
                                string prefix = null;
                                if (colName.EndsWith("_Format"))
                                {
                                    // String columns whose names end in _Format get the I____
                                    // prefix, which the comment above marks as needing a symbol
                                    // shown. Other string columns pass a null prefix.
                                    prefix = "I____";
                                }
                                itemTable.AddColumn(colName, typeof(string), prefix);
                                break;
                            case FieldValueType.DateTimeField:
                                itemTable.AddColumn(colName, typeof(DateTime));
                                break;
                            case FieldValueType.Int32sField:
                                itemTable.AddColumn(colName, typeof(int));
                                break;
                            // Fields of any other value type get no column.
                            default:
                                //不知道第二组，但文档中的类型没有发现，所以暂时先不处理了
                                break;
                        } //switch
                    } //ForEach
                }//ForEach
            }
        }
        
        /// <summary>
        /// 报表输出开始
        /// </summary>
        public void ReportStart()
        {
            order = 0;           
        }

        /// <summary>
        /// 报表行开始（section开始）
        /// </summary>
        /// <param name="section"></param>
        public void ReportLineStart(int section, int sectionSlave, int page)
        {
            string sectionCode = MetaData.SectionSuffix.GetSectionCode(section, sectionSlave);

            // Example: lines arriving in sections a, b, b, c get line numbers 1, 1, 2, 1 and order
            // values 1, 2, 3, 4.
            if (sectionCode != currentSection)
            {
                //如果不是同一个section则从新计算line
                line = 0;
            }
            currentSection = sectionCode;            

            line++;
            order++;

            // The row is keyed by line, page, order and section, and stays open until
            // ReportLineEnd commits it.
            itemTable.NewRow(line, page, order, currentSection);
        }

        /// <summary>
        /// 报表行结束(section结束)
        /// </summary>
        public void ReportLineEnd()
        {
            itemTable.Commit();
        }

        /// <summary>
        /// 报表数据输出
        /// </summary>
        /// <param name="applId"></param>
        /// <param name="textValue"></param>
        /// <param name="dateTime"></param>
        /// <param name="intValue"></param>
        /// <param name="symbol"></param>
        /// <param name="rawFormat"></param>
        public void ReportData(int applId, string textValue, Int64 dateTime, Int64 intValue, string symbol, int rawFormat)
        {
            // Values that arrive before any ReportLineStart have no row to go into, so they are
            // dropped.
            if (currentSection == null)
                return;

            PrintData printData = new PrintData();
            printData.Symbol = symbol;
            printData.Text = textValue;
            printData.Format = rawFormat;

            // The amount arrives scaled by one million. For example, 12345678 gives intValue 12,
            // because integer division truncates toward zero, and decimalValue 12.345678.
            printData.intValue = intValue / 1000000;

            printData.decimalValue = Decimal.Divide(intValue, 1000000);

            try
            {
                // A nonzero date is packed as year*10000 + month*100 + day and split apart by
                // division and remainder. Zero means no date, so it takes the fixed fallback
                // without logging anything.
                if (dateTime != 0)
                {
                    printData.DateTime = new DateTime((int)(dateTime / 100 / 100), (int)(dateTime / 100 % 100), (int)(dateTime % 100));
                }
                else
                {
                    printData.DateTime = new DateTime(2000, 1, 1, 0, 0, 0);
                }
            }
            catch (Exception ex)
            {
                // Impossible parts such as month 13 make the DateTime constructor throw. The value
                // then gets the same fallback, and a warning is logged instead of the print
                // stopping.
                printData.DateTime = new DateTime(2000, 1, 1, 0, 0, 0);
                Logger.LogException(LogLevel.Warning, null, ex);
            }
            // Columns are keyed by application id, named as ToPld names the field, e.g. F_007.
            string columnName = ToPld.GetFieldId(applId);

            printData.SetItemTableData(this.itemTable, columnName);
        }

        /// <summary>
        /// 以XML形式输出所有捕获到的报表数据
        /// </summary>
        /// <param name="filename"></param>
        public void ExportXML(string filename)
        {
            // WriteSchema writes the column types along with the data, so the XML can be read back
            // with the same types.
            dataSet.WriteXml(filename, XmlWriteMode.WriteSchema);
        }

        private bool IsSection(DataRow row, string sectionCode)
        {
            // Compares the row's _Section value as text, so a null cell matches only an empty
            // code.
            return (row["_Section"].ToString() == sectionCode);            
        }

        /// <summary>
        /// 报表数据输出结束
        /// </summary>
        public void ReportEnd()        
        {
            // Slots 0 to 3 hold the PH, RH, PF and RF rows when they are found; slots with no
            // matching row stay null.
            DataRow[] rows = new DataRow[4];
            DataRowCollection drc = itemTable.dataTable.Rows;
            //统计(PH、RH、页尾、报尾)情况
            int count = drc.Count;
            int i = 0;

            // PH is looked for only in the first row. RH is looked for in the row right after it,
            // or in the first row if there is no PH. PF is looked for only in the last row, and RF
            // in the row just before it.
            if (count > 0 && IsSection(drc[i], MetaData.SectionSuffix.PH))
            {
                rows[0] = drc[i];//PH
                i++;
            }
            if (count >= i + 1 && IsSection(drc[i], MetaData.SectionSuffix.RH))
            {
                rows[1] = drc[i];//RH
            }
            i = count - 1;
            if (count > 0 && i >= 0 && IsSection(drc[i], MetaData.SectionSuffix.PF))
            {
                rows[2] = drc[i];//PF
                i--;
            }
            if (count > 0 && i >=0 && IsSection(drc[i], MetaData.SectionSuffix.RF))
            {
                rows[3] = drc[i];//RF
            }           
            
            // Example: a column set only in the RH row, with PH, PF and RF rows present, gets that
            // value in all four rows. A column set in two rows, or in none, is left as it is.
            foreach (DataColumn dc in itemTable.dataTable.Columns)
            {
                object obj = null;
                int nlllcount = 0;//null个数
                foreach(DataRow dr in rows)
                {
                    // An empty slot counts as a null, so a value can still be spread when some of
                    // the four rows are absent.
                    if (dr == null)
                    {
                        nlllcount++;
                        continue;
                    }
                    
                    if(dr.IsNull(dc))
                    {
                        nlllcount++;
                    }
                    else
                    {
                        obj = dr[dc];
                    }
                }
                // nlllcount + 1 equal to 4 means exactly one slot had a value, and that value is
                // held in obj.
                if (nlllcount + 1 == rows.Length)
                {
                    foreach(DataRow dr in rows)
                    {
                        if (dr != null)
                            dr[dc] = obj;
                    }
                }
            }
        }
    }
}
