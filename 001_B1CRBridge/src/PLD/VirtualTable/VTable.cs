/*
 * Builds a DataTable inside a DataSet and fills it one row at a time. NewRow starts a detached row
 * stamped with line, section, page and order, callers then set its other columns, and Commit
 * appends the row and prepares a fresh one.
 */
using System;
using System.Data;

namespace B1CRBridge.PLD.VirtualTable
{
    public class VTable
    {
        public DataTable dataTable;
        public DataRow row;

        public VTable(DataSet ds, string tableName)
        {
            // Adding a table whose name already exists in the DataSet throws, so each VTable needs
            // a distinct name.
            dataTable = ds.Tables.Add(tableName);
            
            // Add default columns
            AddColumn("_Line", typeof(Int32));
            AddColumn("_Section", typeof(string));
            AddColumn("_Page", typeof(Int32));
            AddColumn("_Order", typeof(Int32));
        }
                
        public Type GetColumnType(string column)
        {
            return dataTable.Columns[column].DataType;
        }
        
        public void AddColumn(string column, Type dataType, object defaultValue)
        {
            // add column into virtual table 
            if (!dataTable.Columns.Contains(column))
            {
                DataColumn c = dataTable.Columns.Add(column, dataType);
                if (null != defaultValue)
                {
                    c.DefaultValue = defaultValue;
                }
            }
        }

        public void AddColumn(string column, Type dataType)
        {
            AddColumn(column, dataType, null);
        }

        public void Commit()
        {
            // add existing row into virtual table
            dataTable.Rows.Add(row);
            // create a new row
            row = dataTable.NewRow();
        }

        public DataRow NewRow(int line, int page, int order, string sectionCode)
        {
            // Replaces the current row, so a row from an earlier NewRow that was never committed
            // is dropped.
            row = dataTable.NewRow();
            row["_Line"] = line;
            row["_Section"] = sectionCode;
            row["_Page"] = page;
            row["_Order"] = order;
            return row;
        }
    }
}
