// Stand-in for the GemBox.Spreadsheet library, which no registry serves: only the members the console
// calls, writing a real XLS workbook through NPOI's HSSF.
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace GemBox.Spreadsheet
{
    public static class SpreadsheetInfo
    {
        /// <summary>The library's licence key: NPOI needs none.</summary>
        public static void SetLicense(string key) { }
    }

    /// <summary>
    /// In GemBox, MultipleBorders is a flags enumeration whose values can combine several sides in
    /// one call. Here each value names a single side, Top is zero, and SetBorders treats any value
    /// other than Top, Bottom or Left as Right.
    /// </summary>
    public enum MultipleBorders { Top, Bottom, Left, Right }

    public enum LineStyle { None, Thin, Medium, Thick }

    public class ExcelFile
    {
        internal readonly HSSFWorkbook Book = new HSSFWorkbook();
        public ExcelWorksheetCollection Worksheets { get; private set; }

        public ExcelFile() { Worksheets = new ExcelWorksheetCollection(this); }

        public void SaveXls(Stream stream) { Book.Write(stream); }
    }

    public class ExcelWorksheetCollection
    {
        readonly ExcelFile file;
        readonly List<ExcelWorksheet> sheets = new List<ExcelWorksheet>();

        internal ExcelWorksheetCollection(ExcelFile file) { this.file = file; }

        public ExcelWorksheet this[int index] { get { return sheets[index]; } }

        public ExcelWorksheet Add(string name)
        {
            var sheet = new ExcelWorksheet(file.Book, file.Book.CreateSheet(string.IsNullOrEmpty(name) ? "Sheet" + (sheets.Count + 1) : name));
            sheets.Add(sheet);
            return sheet;
        }
    }

    public class ExcelWorksheet
    {
        readonly IWorkbook book;
        internal readonly ISheet Sheet;

        internal ExcelWorksheet(IWorkbook book, ISheet sheet) { this.book = book; Sheet = sheet; }

        public RowCollection Rows { get { return new RowCollection(this); } }
        public ColumnCollection Columns { get { return new ColumnCollection(this); } }

        /// <summary>Writes the table from the cell named by startCell (such as "A1"), with a header row when columnHeaders is set.</summary>
        public void InsertDataTable(DataTable table, string startCell, bool columnHeaders)
        {
            var start = new CellReference(string.IsNullOrEmpty(startCell) ? "A1" : startCell);
            int r = start.Row;
            if (columnHeaders)
            {
                IRow header = Row(r++);
                for (int c = 0; c < table.Columns.Count; c++) header.CreateCell(start.Col + c).SetCellValue(table.Columns[c].ColumnName);
            }
            foreach (DataRow dr in table.Rows)
            {
                IRow row = Row(r++);
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    ICell cell = row.CreateCell(start.Col + c);
                    object v = dr[c];
                    // A DateTime is stored here as text in a fixed format, whereas GemBox writes
                    // it as a date value that Excel can format and sort as a date.
                    if (v is System.DateTime) cell.SetCellValue(((System.DateTime)v).ToString("yyyy-MM-dd HH:mm:ss"));
                    else if (v is int || v is long || v is short || v is double || v is decimal || v is float) cell.SetCellValue(System.Convert.ToDouble(v));
                    else if (v is bool) cell.SetCellValue((bool)v);
                    else if (v != System.DBNull.Value) cell.SetCellValue(v.ToString());
                }
            }
        }

        public int CalculateMaxUsedColumns()
        {
            int max = 0;
            for (int r = Sheet.FirstRowNum; r <= Sheet.LastRowNum; r++)
            {
                IRow row = Sheet.GetRow(r);
                if (row != null && row.LastCellNum > max) max = row.LastCellNum;
            }
            return max;
        }

        internal IRow Row(int index) { return Sheet.GetRow(index) ?? Sheet.CreateRow(index); }
        internal IWorkbook Book { get { return book; } }
    }

    public class RowCollection
    {
        readonly ExcelWorksheet sheet;
        internal RowCollection(ExcelWorksheet sheet) { this.sheet = sheet; }
        public ExcelRow this[int index] { get { return new ExcelRow(sheet, sheet.Row(index)); } }
    }

    public class ExcelRow
    {
        readonly ExcelWorksheet sheet;
        readonly IRow row;
        internal ExcelRow(ExcelWorksheet sheet, IRow row) { this.sheet = sheet; this.row = row; }
        public CellCollection Cells { get { return new CellCollection(sheet, row); } }
    }

    public class CellCollection
    {
        readonly ExcelWorksheet sheet;
        readonly IRow row;
        internal CellCollection(ExcelWorksheet sheet, IRow row) { this.sheet = sheet; this.row = row; }
        public ExcelCell this[int index] { get { return new ExcelCell(sheet, row.GetCell(index) ?? row.CreateCell(index)); } }
    }

    public class ExcelCell
    {
        public CellStyle Style { get; private set; }
        internal ExcelCell(ExcelWorksheet sheet, ICell cell) { Style = new CellStyle(sheet, cell); }
    }

    public class CellStyle
    {
        public CellBorders Borders { get; private set; }
        internal CellStyle(ExcelWorksheet sheet, ICell cell) { Borders = new CellBorders(sheet, cell); }
    }

    public class CellBorders
    {
        readonly ExcelWorksheet sheet;
        readonly ICell cell;
        internal CellBorders(ExcelWorksheet sheet, ICell cell) { this.sheet = sheet; this.cell = cell; }

        /// <summary>Gives the cell a border on the named side; the colour is left to the workbook's default (black).</summary>
        public void SetBorders(MultipleBorders borders, Color color, LineStyle style)
        {
            ICellStyle s = sheet.Book.CreateCellStyle();
            s.CloneStyleFrom(cell.CellStyle);
            BorderStyle b = style == LineStyle.Thin ? BorderStyle.Thin : style == LineStyle.Medium ? BorderStyle.Medium : style == LineStyle.Thick ? BorderStyle.Thick : BorderStyle.None;
            if (borders == MultipleBorders.Top) s.BorderTop = b;
            else if (borders == MultipleBorders.Bottom) s.BorderBottom = b;
            else if (borders == MultipleBorders.Left) s.BorderLeft = b;
            else s.BorderRight = b;
            cell.CellStyle = s;
        }
    }

    public class ColumnCollection
    {
        readonly ExcelWorksheet sheet;
        internal ColumnCollection(ExcelWorksheet sheet) { this.sheet = sheet; }
        public ExcelColumn this[int index] { get { return new ExcelColumn(sheet, index); } }
    }

    public class ExcelColumn
    {
        readonly ExcelWorksheet sheet;
        readonly int index;
        internal ExcelColumn(ExcelWorksheet sheet, int index) { this.sheet = sheet; this.index = index; }
        public void AutoFit() { sheet.Sheet.AutoSizeColumn(index); }
    }
}
