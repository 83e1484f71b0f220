/*
 * Wraps a Crystal Reports engine Table so COM clients, through the AutoDual class interface, can
 * read the table's name and location.
 */
using System;
using System.Runtime.InteropServices;
using CrystalDecisions.CrystalReports.Engine;

namespace B1CRBridge
{
    [ProgId("B1CRBridge.TableMD")]
    [Guid("3022695B-F568-489b-8E24-AD7662A32695")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class TableMD
    {
        Table _table;

        public TableMD(Table table)
        {
            _table = table;
        }

        public string GetTableName()
        {
            return _table.Name;
        }

        public string GetTableLocation()
        {
            return _table.Location;
        }
    }
}
