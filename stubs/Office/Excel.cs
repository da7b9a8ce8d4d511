// Stand-in for the Excel interop (Microsoft.Office.Interop.Excel): a plain in-memory workbook with
// only the members the add-in and its templates call. Workbooks.Open needs an existing file but
// does not read it: every workbook opens with one empty worksheet. Nothing is drawn or pasted.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlCalculation
    {
        xlCalculationAutomatic = -4105,
        xlCalculationManual = -4135
    }

    public enum XlPictureAppearance
    {
        xlScreen = 1
    }

    public enum XlCopyPictureFormat
    {
        xlPicture = -4147
    }

    public enum XlLineStyle
    {
        xlLineStyleNone = -4142
    }

    public class Application
    {
        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; }
        public bool AlertBeforeOverwriting { get; set; }
        public bool ScreenUpdating { get; set; } = true;
        public bool EnableEvents { get; set; } = true;
        public XlCalculation Calculation { get; set; } = XlCalculation.xlCalculationAutomatic;
        /// <summary>
        /// Always 0 here, unlike Excel, where Hwnd is the handle of its main window.
        /// </summary>
        public int Hwnd => 0;
        public Workbooks Workbooks { get; }

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        private readonly Application _application;

        public Workbooks(Application application)
        {
            _application = application;
        }

        public Workbook Open(string filename, object updateLinks, object readOnly, object format, object password, object writeResPassword, object ignoreReadOnlyRecommended, object origin, object delimiter, object editable, object notify, object converter, object addToMru, object local, object corruptLoad)
        {
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException("The workbook could not be found.", filename);
            }
            return new Workbook(_application);
        }
    }

    public interface _Workbook
    {
        void Close(object saveChanges, object filename, object routeWorkbook);
    }

    public class Workbook : _Workbook
    {
        public Workbook(Application application)
        {
            Application = application;
        }

        public Application Application { get; }
        public Sheets Worksheets { get; } = new Sheets();

        public void ApplyTheme(string filename)
        {
        }

        public void Close(object saveChanges, object filename, object routeWorkbook)
        {
        }
    }

    /// <summary>
    /// The worksheets of a workbook; the indexer is 1-based, as in Excel.
    /// </summary>
    public class Sheets : IEnumerable
    {
        private readonly List<Worksheet> _sheets = new List<Worksheet> { new Worksheet() };

        public Worksheet this[int index] => _sheets[index - 1];

        public IEnumerator GetEnumerator() => _sheets.GetEnumerator();
    }

    public class Worksheet
    {
        internal readonly Dictionary<(int Row, int Column), object> Values = new Dictionary<(int Row, int Column), object>();

        public Worksheet()
        {
            Cells = new Range(this, 1, 1, 1, 1);
        }

        /// <summary>
        /// Index it with [row, column], both 1-based.
        /// </summary>
        public Range Cells { get; }

        /// <summary>
        /// From A1 to the last row and column that hold a value.
        /// </summary>
        public Range UsedRange
        {
            get
            {
                // Excel starts the used range at the first cell in use, not always at A1, so Row
                // and Column can differ there; here an empty sheet gives A1 alone, as in Excel.
                var rows = Values.Keys.Select(key => key.Row).DefaultIfEmpty(1).Max();
                var columns = Values.Keys.Select(key => key.Column).DefaultIfEmpty(1).Max();
                return new Range(this, 1, 1, rows, columns);
            }
        }

        public ChartObjects ChartObjects()
        {
            return new ChartObjects();
        }
    }

    public class Range
    {
        /// <summary>
        /// Every column is taken as 48 points wide and every row as 15 high. Excel measures each
        /// column and row as set, so Left, Top, Width and Height can differ from Excel's once sizes
        /// are changed.
        /// </summary>
        private const double CELL_WIDTH = 48;
        private const double CELL_HEIGHT = 15;
        private readonly Worksheet _sheet;

        public Range(Worksheet sheet, int row, int column, int rows, int columns)
        {
            _sheet = sheet;
            Row = row;
            Column = column;
            RowCount = rows;
            ColumnCount = columns;
        }

        public int Row { get; }
        public int Column { get; }
        public int RowCount { get; }
        public int ColumnCount { get; }
        public double Left => (Column - 1) * CELL_WIDTH;
        public double Top => (Row - 1) * CELL_HEIGHT;
        public double Width => ColumnCount * CELL_WIDTH;
        public double Height => RowCount * CELL_HEIGHT;

        /// <summary>
        /// The cell at row and column, counted from this range's first cell.
        /// </summary>
        public Range this[int row, int column] => new Range(_sheet, Row + row - 1, Column + column - 1, 1, 1);

        /// <summary>
        /// The value of the range's first cell.
        /// </summary>
        public object Value2
        {
            get
            {
                _sheet.Values.TryGetValue((Row, Column), out var value);
                return value;
            }
            set
            {
                if (value == null)
                {
                    _sheet.Values.Remove((Row, Column));
                }
                else
                {
                    _sheet.Values[(Row, Column)] = value;
                }
            }
        }

        public void Copy()
        {
        }

        public void CopyPicture(XlPictureAppearance appearance, XlCopyPictureFormat format)
        {
        }
    }

    public class ChartObjects
    {
        public ChartObject Add(double left, double top, double width, double height)
        {
            return new ChartObject();
        }
    }

    public class ChartObject
    {
        public Border Border { get; } = new Border();
        public Chart Chart { get; } = new Chart();

        public void Activate()
        {
        }

        public void Delete()
        {
        }
    }

    public class Border
    {
        public XlLineStyle LineStyle { get; set; }
    }

    public interface _Chart
    {
        void Paste();
        void Export(string Filename);
    }

    public class Chart : _Chart
    {
        public void Paste()
        {
        }

        /// <summary>
        /// Writes no file here, unlike Excel, which saves the chart as an image at Filename; code
        /// that reads that file afterwards finds nothing.
        /// </summary>
        public void Export(string Filename)
        {
        }
    }
}
