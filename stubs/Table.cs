// Stand-in for AutoCAD's table entity (Autodesk.AutoCAD.Interop.Common), which only a running
// AutoCAD provides. A new table has a title row merged across all columns, a header row and data
// rows, as in AutoCAD; cells keep text, alignment and colour in memory. Only the members the
// library calls are present.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.Interop.Common
{
    public enum AcRowType { acDataRow = 1, acTitleRow = 2, acHeaderRow = 4 }
    public enum AcCellAlignment { acMiddleCenter = 5 }
    public enum AcTableDirection { acTableTopToBottom = 0, acTableBottomToTop = 1 }

    public class AcadTable : AcadEntity
    {
        class Cell
        {
            public string Text = "", Format = "";
            public AcCellAlignment Alignment;
            public AcColor Color;
        }

        List<double> rowHeights = new List<double>(), columnWidths = new List<double>();
        Dictionary<Tuple<int, int>, Cell> cells = new Dictionary<Tuple<int, int>, Cell>();
        List<int[]> merges = new List<int[]>();
        Dictionary<int, double> textHeights = new Dictionary<int, double>();

        internal AcadTable() : base("AcDbTable") { }

        internal AcadTable(int rows, int columns, double rowHeight, double columnWidth) : this()
        {
            rowHeights.AddRange(Enumerable.Repeat(rowHeight, rows));
            columnWidths.AddRange(Enumerable.Repeat(columnWidth, columns));
            MergeCells(0, 0, 0, columns - 1);
        }

        public object InsertionPoint { get { return Point(0); } set { Point(0, value); } }
        public int Rows { get { return rowHeights.Count; } }
        public int Columns { get { return columnWidths.Count; } }
        public double Width { get { return columnWidths.Sum(); } }
        public double Height { get { return rowHeights.Sum(); } }
        /// <summary>
        /// FlowDirection is only stored here and no row moves when it changes, whereas AutoCAD lays
        /// the rows out bottom to top for acTableBottomToTop.
        /// </summary>
        public AcTableDirection FlowDirection { get; set; }

        Cell At(int row, int col)
        {
            if (row < 0 || row >= Rows || col < 0 || col >= Columns)
                throw new ArgumentOutOfRangeException("row", row + "," + col);
            var key = Tuple.Create(row, col);
            Cell cell;
            if (!cells.TryGetValue(key, out cell))
                cells[key] = cell = new Cell();
            return cell;
        }

        public AcRowType GetRowType(int row) { return row == 0 ? AcRowType.acTitleRow : row == 1 ? AcRowType.acHeaderRow : AcRowType.acDataRow; }

        /// <summary>Sets the text height of every row whose type is among rowTypes.</summary>
        public void SetTextHeight(int rowTypes, double textHeight)
        {
            // The height is only recorded per row type, and nothing in this stub applies it to
            // cells or reads it back. AutoCAD, by contrast, sets the text height of the cells in
            // the rows of those types.
            foreach (int type in new[] { 1, 2, 4 }.Where(t => (rowTypes & t) != 0))
                textHeights[type] = textHeight;
        }

        public void SetText(int row, int col, string pStr) { At(row, col).Text = pStr; }
        public string GetText(int row, int col) { return At(row, col).Text; }
        public void SetCellFormat(int row, int col, string pFormat) { At(row, col).Format = pFormat; }
        public void SetCellAlignment(int row, int col, AcCellAlignment cellAlignment) { At(row, col).Alignment = cellAlignment; }
        public AcCellAlignment GetCellAlignment(int row, int col) { return At(row, col).Alignment; }
        public AcadAcCmColor GetCellContentColor(int row, int col) { return new AcadAcCmColor { ColorIndex = At(row, col).Color }; }
        public void SetCellContentColor(int row, int col, AcadAcCmColor pColor) { At(row, col).Color = pColor.ColorIndex; }
        public void SetColumnWidth(int col, double width) { At(0, col); columnWidths[col] = width; }

        public void MergeCells(int minRow, int maxRow, int minCol, int maxCol)
        {
            UnmergeCells(minRow, maxRow, minCol, maxCol);
            merges.Add(new[] { minRow, maxRow, minCol, maxCol });
        }

        /// <summary>Undoes every merge that overlaps the range; a cell outside the table throws.</summary>
        public void UnmergeCells(int minRow, int maxRow, int minCol, int maxCol)
        {
            At(minRow, minCol);
            At(maxRow, maxCol);
            merges.RemoveAll(m => m[0] <= maxRow && minRow <= m[1] && m[2] <= maxCol && minCol <= m[3]);
        }

        /// <summary>New rows come before row; the cells and merges from row on move down.</summary>
        public void InsertRows(int row, double height, int rows)
        {
            rowHeights.InsertRange(row, Enumerable.Repeat(height, rows));
            cells = cells.ToDictionary(c => c.Key.Item1 < row ? c.Key : Tuple.Create(c.Key.Item1 + rows, c.Key.Item2), c => c.Value);
            foreach (int[] m in merges.Where(m => m[0] >= row))
            {
                m[0] += rows;
                m[1] += rows;
            }
        }

        internal override void Adjust(Xf xf)
        {
            rowHeights = rowHeights.Select(h => h * Math.Abs(xf.Scale)).ToList();
            columnWidths = columnWidths.Select(w => w * Math.Abs(xf.Scale)).ToList();
        }

        internal override AcadEntity CopyTo(AcadBlock owner)
        {
            var copy = (AcadTable)base.CopyTo(owner);
            copy.Fields(Fields());
            return copy;
        }

        internal override string[] Fields()
        {
            return new[]
            {
                string.Join(";", rowHeights.Select(D)), string.Join(";", columnWidths.Select(D)), ((int)FlowDirection).ToString(),
                string.Join(";", merges.Select(m => string.Join(",", m))),
                string.Join(";", textHeights.Select(t => t.Key + "," + D(t.Value))),
                string.Join(";", cells.Select(c => string.Join(",", c.Key.Item1, c.Key.Item2, (int)c.Value.Alignment, (int)c.Value.Color,
                    Uri.EscapeDataString(c.Value.Format), Uri.EscapeDataString(c.Value.Text)))),
            };
        }

        internal override void Fields(string[] f)
        {
            Func<string, string[][]> split = s => s.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split(',')).ToArray();
            rowHeights = split(f[0]).Select(x => D(x[0])).ToList();
            columnWidths = split(f[1]).Select(x => D(x[0])).ToList();
            FlowDirection = (AcTableDirection)int.Parse(f[2]);
            merges = split(f[3]).Select(x => x.Select(int.Parse).ToArray()).ToList();
            textHeights = split(f[4]).ToDictionary(x => int.Parse(x[0]), x => D(x[1]));
            cells = split(f[5]).ToDictionary(x => Tuple.Create(int.Parse(x[0]), int.Parse(x[1])), x => new Cell
            {
                Alignment = (AcCellAlignment)int.Parse(x[2]),
                Color = (AcColor)int.Parse(x[3]),
                Format = Uri.UnescapeDataString(x[4]),
                Text = Uri.UnescapeDataString(x[5]),
            });
        }
    }
}
