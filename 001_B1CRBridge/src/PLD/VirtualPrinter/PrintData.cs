/*
 * Holds one printed value in text, decimal, integer and date forms, along with a format mask and
 * symbol. It copies all of them into a DataRow, so one base field name fills a group of related
 * columns.
 */
using System;
using System.Text;
using B1CRBridge.PLD.MetaData;
using B1CRBridge.PLD.VirtualTable;
using System.Data;

namespace B1CRBridge.PLD.VirtualPrinter
{
    public class PrintData
    {
        public string Text = "";
        public string Symbol = "";
        public DateTime DateTime;
        public decimal decimalValue;
        public Int64 intValue;
        public int Format;

        public string TranslateFormat(int rawFormat)
        {
            // Each of the low five bits sets one position, and unset bits stay as underscores. For
            // example, 10 (2 + 8) gives _B_U_, 0 gives _____, and higher bits are ignored.
            StringBuilder formatChain = new StringBuilder("_____");
            if ((rawFormat & 1) > 0) formatChain[0] = 'I';
            if ((rawFormat & 2) > 0) formatChain[1] = 'B';
            if ((rawFormat & 4) > 0) formatChain[2] = 'I';
            if ((rawFormat & 8) > 0) formatChain[3] = 'U';
            if ((rawFormat & 16) > 0) formatChain[4] = 'S';
            return formatChain.ToString();
        }

        /*
         *  Set table field value according to virtual table ( same as system table )
         *  only for reusing as much existant PLD rendering functions as possible 
         */
        public void SetItemTableData(VTable table, string field)
        {
            // Writes into the row the table currently holds, so VTable.NewRow must run first. The
            // row joins the table only when Commit is called.
            SetItemTableRowData(table.row, field);
        }

        /*
         *  Set data row value according to virtual row
         *  only for reusing as much existant PLD rendering functions as possible 
         */
        public void SetItemTableRowData(DataRow row, string field)
        {
            // Each column gets its own try, so a missing column, for which the DataRow indexer
            // throws ArgumentException, is logged as a warning and the remaining columns are still
            // filled. For field Price the columns are Price, Pricef, Pricei, Priced, Price_Format
            // and Price_Symbol.
            try
            { row[field] = this.Text; }
            catch (System.ArgumentException e)
            { Logger.LogException(LogLevel.Warning, null, e); }

            try
            { row[field + "f"] = this.decimalValue; }
            catch (System.ArgumentException e)
            { Logger.LogException(LogLevel.Warning, null, e); }

            try
            { row[field + "i"] = this.intValue; }
            catch (System.ArgumentException e)
            { Logger.LogException(LogLevel.Warning, null, e); }

            try
            { row[field + "d"] = this.DateTime; }
            catch (System.ArgumentException e)
            { Logger.LogException(LogLevel.Warning, null, e); }

            try
            { row[field + "_Format"] = this.TranslateFormat(this.Format); }
            catch (System.ArgumentException e)
            { Logger.LogException(LogLevel.Warning, null, e); }

            try
            { row[field + "_Symbol"] = this.Symbol; }
            catch (System.ArgumentException e)
            { Logger.LogException(LogLevel.Warning, null, e); }
        }
    }
}
