// Stand-in for the spreadsheet program's object model (Microsoft.Office.Interop.Excel), a host that
// can't be had here: only the members the wrapper calls. A workbook has one worksheet that keeps
// the pivot tables and charts made on it; nothing is drawn and no cube is queried.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlCmdType { xlCmdCube = 1, xlCmdSql = 2, xlCmdTable = 3, xlCmdDefault = 4, xlCmdList = 5 }
    public enum XlSheetType { xlWorksheet = -4167, xlChart = -4109 }
    public enum XlConnectionType { xlConnectionTypeOLEDB = 1, xlConnectionTypeODBC = 2 }
    public enum XlPivotTableSourceType { xlDatabase = 1, xlExternal = 2 }
    public enum XlPivotTableVersionList { xlPivotTableVersion12 = 3 }
    public enum XlChartType { xlColumnClustered = 51 }

    public class Application
    {
        private static int s_windows;

        public Application()
        {
            Workbooks = new Workbooks();
            // Hwnd is a count of the Application objects made in this process, not a window handle
            // as in Excel.
            Hwnd = ++s_windows;
        }

        public Workbooks Workbooks { get; private set; }
        /// <summary>
        /// Version is fixed here, while Excel reports the version installed.
        /// </summary>
        public string Version { get { return "12.0"; } }
        public int Hwnd { get; private set; }
        public bool Visible { get; set; }
        public bool UserControl { get; set; }
    }

    public class Workbooks : List<Workbook>
    {
        /// <summary>
        /// The template argument is ignored and each new workbook has one worksheet, unlike Excel,
        /// which builds the workbook from the template.
        /// </summary>
        public Workbook Add(object template)
        {
            Workbook book = new Workbook();
            base.Add(book);
            return book;
        }
    }

    public interface _Workbook
    {
        object ActiveSheet { get; }
    }

    public class Workbook : _Workbook
    {
        private readonly PivotCaches _caches = new PivotCaches();

        public Workbook()
        {
            Worksheet = new Worksheet();
            Connections = new Connections();
        }

        public Worksheet Worksheet { get; private set; }
        public object ActiveSheet { get { return Worksheet; } }
        public Connections Connections { get; private set; }
        public PivotCaches PivotCaches() { return _caches; }
        public Chart ActiveChart { get { return Worksheet.Shapes.Selected == null ? null : Worksheet.Shapes.Selected.Chart; } }
        public bool ShowPivotChartActiveFields { get; set; }
    }

    public class Connections : List<WorkbookConnection>
    {
        public WorkbookConnection Add(string name, string description, object connectionString, object commandText, object commandType)
        {
            WorkbookConnection c = new WorkbookConnection(name, description, (string)connectionString, (string)commandText, (XlCmdType)commandType);
            base.Add(c);
            return c;
        }
    }

    public class WorkbookConnection
    {
        internal WorkbookConnection(string name, string description, string connection, string commandText, XlCmdType commandType)
        {
            Name = name;
            Description = description;
            CommandText = commandText;
            CommandType = commandType;
            OLEDBConnection = new OLEDBConnection { Connection = connection };
        }

        public string Name { get; private set; }
        public string Description { get; private set; }
        public string CommandText { get; private set; }
        public XlCmdType CommandType { get; private set; }
        /// <summary>
        /// Type is always OLEDB in this stub, whatever the connection string, unlike Excel.
        /// </summary>
        public XlConnectionType Type { get { return XlConnectionType.xlConnectionTypeOLEDB; } }
        public OLEDBConnection OLEDBConnection { get; private set; }
    }

    public class OLEDBConnection
    {
        public object Connection { get; set; }
    }

    public class PivotCaches : List<PivotCache>
    {
        public PivotCache Create(XlPivotTableSourceType sourceType, object sourceData, object version)
        {
            PivotCache cache = new PivotCache(sourceData as WorkbookConnection);
            base.Add(cache);
            return cache;
        }
    }

    public class PivotCache
    {
        internal PivotCache(WorkbookConnection connection) { Connection = connection; }

        public WorkbookConnection Connection { get; private set; }

        public PivotTable CreatePivotTable(object tableDestination, object tableName, object readData, object defaultVersion)
        {
            Range destination = (Range)tableDestination;
            PivotTable table = new PivotTable((string)tableName, this, destination);
            destination.Sheet.PivotTables.Add(table);
            return table;
        }
    }

    public class PivotTable
    {
        internal PivotTable(string name, PivotCache cache, Range location)
        {
            Name = name;
            PivotCache = cache;
            Location = location;
        }

        public string Name { get; private set; }
        public PivotCache PivotCache { get; private set; }
        public Range Location { get; private set; }
    }

    public interface _Worksheet
    {
        Range UsedRange { get; }
        Range Cells { get; }
        Shapes Shapes { get; }
        Range get_Range(object cell1, object cell2);
    }

    public class Worksheet : _Worksheet
    {
        public Worksheet()
        {
            PivotTables = new List<PivotTable>();
            Shapes = new Shapes();
        }

        public List<PivotTable> PivotTables { get; private set; }
        public Shapes Shapes { get; private set; }

        /// <summary>From A1 to the last cell in use; a pivot table takes its anchor cell.</summary>
        public Range UsedRange
        {
            get
            {
                int rows = 1, cols = 1;
                foreach (PivotTable t in PivotTables)
                {
                    rows = Math.Max(rows, t.Location.Row);
                    cols = Math.Max(cols, t.Location.Column);
                }
                return new Range(this, 1, 1, rows, cols);
            }
        }

        public Range Cells { get { return new Range(this, 1, 1, 1048576, 16384); } }

        public Range get_Range(object cell1, object cell2)
        {
            // Both corners must be Range objects; Excel also takes address strings such as A1,
            // which throw InvalidCastException here.
            Range a = (Range)cell1, b = (Range)cell2;
            return new Range(this, a.Row, a.Column, b.Row + b.RowCount - 1, b.Column + b.ColumnCount - 1);
        }
    }

    public class Range
    {
        private const double CellWidth = 48, CellHeight = 15;

        internal Range(Worksheet sheet, int row, int column, int lastRow, int lastColumn)
        {
            Sheet = sheet;
            Row = row;
            Column = column;
            RowCount = lastRow - row + 1;
            ColumnCount = lastColumn - column + 1;
        }

        internal Worksheet Sheet { get; private set; }
        public int Row { get; private set; }
        public int Column { get; private set; }
        internal int RowCount { get; private set; }
        internal int ColumnCount { get; private set; }

        public Range this[object row, object column]
        {
            get { int r = Row + Convert.ToInt32(row) - 1, c = Column + Convert.ToInt32(column) - 1; return new Range(Sheet, r, c, r, c); }
        }

        public Range Rows { get { return this; } }
        /// <summary>
        /// Rows and Columns return the range itself, so Columns.Count gives the row count, where
        /// Excel gives the number of columns.
        /// </summary>
        public Range Columns { get { return this; } }
        /// <summary>Cells in the range, as Rows.Count and Columns.Count read it.</summary>
        public int Count { get { return RowCount; } }
        /// <summary>
        /// CurrentRegion is the range itself, unlike Excel, which widens it to the block of cells
        /// bounded by empty rows and columns.
        /// </summary>
        public Range CurrentRegion { get { return this; } }
        public object Width { get { return ColumnCount * CellWidth; } }
        public object Height { get { return RowCount * CellHeight; } }
        public bool Selected { get; private set; }

        public object Select()
        {
            Selected = true;
            return true;
        }
    }

    public class Shapes : List<Shape>
    {
        internal Shape Selected { get; set; }

        public Shape AddChart(object type, object left, object top, object width, object height)
        {
            Shape shape = new Shape(this, new Chart((XlChartType)type), Convert.ToDouble(left), Convert.ToDouble(top), Convert.ToDouble(width), Convert.ToDouble(height));
            base.Add(shape);
            return shape;
        }
    }

    public class Shape
    {
        private readonly Shapes _owner;

        internal Shape(Shapes owner, Chart chart, double left, double top, double width, double height)
        {
            _owner = owner;
            Chart = chart;
            Left = left; Top = top; Width = width; Height = height;
        }

        public Chart Chart { get; private set; }
        public double Left { get; private set; }
        public double Top { get; private set; }
        public double Width { get; private set; }
        public double Height { get; private set; }

        public void Select(object replace)
        {
            _owner.Selected = this;
        }
    }

    public class Chart
    {
        internal Chart(XlChartType type) { ChartType = type; }

        public XlChartType ChartType { get; private set; }
        public Range SourceData { get; private set; }

        public void SetSourceData(Range source, object plotBy)
        {
            SourceData = source;
        }
    }
}
