/*
 * Checks AutoCadHelper's drawing and editing calls: the layers and linetypes its setup makes,
 * entities added to model space, hidden lines on the terminals layer, aligned dimensions, tables,
 * edits of entities and the application window. The tests in the class share one helper through
 * HelperFixture, so entities from earlier tests stay in model space. For that reason most tests
 * read ModelSpace.Count before a call and find the new entities by index from that count. The
 * working layer is expected to be Switch110Layer again once hidden lines are drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Autodesk.AutoCAD.Interop.Common;
using Xunit;
using static VALVAFEN.CAD.Tests.HelperFixture;

namespace VALVAFEN.CAD.Tests
{
    public class DrawingTests : IClassFixture<HelperFixture>
    {
        readonly AutoCadHelper cad;

        public DrawingTests(HelperFixture fixture) { cad = fixture.Cad; }

        [Fact]
        public void SetupLoadsLinetypesAndMakesTheTwoLayers()
        {
            Assert.Equal("Switch110Layer", cad.obj_Doc.ActiveLayer.Name);
            AcadLayer terminals = cad.obj_Doc.Layers.Item("TerminalsLayer");
            Assert.Equal("HIDDEN", terminals.Linetype);
            Assert.Equal("CENTER", cad.obj_Doc.Linetypes.Item("CENTER").Name);
        }

        [Fact]
        public void DrawsEntitiesInModelSpace()
        {
            int count = cad.obj_Doc.ModelSpace.Count;
            cad.AddLine(100, 50, 30, 1);
            // With these arguments the line runs upward: it starts at (100, 50) and ends with 30
            // added to y, at (100, 80).
            Near(new double[] { 100, 80 }, ((AcadLine)cad.obj_Doc.ModelSpace.Item(count)).EndPoint);
            cad.AddText(10, 20, 5, "label");
            // The text is the second new entity, at count + 1, and comes out in colour 3.
            Assert.Equal((ACAD_COLOR)3, cad.obj_Doc.ModelSpace.Item(count + 1).color);
            var text = (AcadText)cad.AddText("turned", 0, 0, 5, Math.PI / 2);
            Assert.Equal(Math.PI / 2, text.Rotation, 6);
            Assert.Equal(40, ((AcadMText)cad.AddMText(0, 0, 10, 40, "m")).Width);
            Assert.Equal(7, ((AcadMText)cad.AddMText("m", 0, 0, 40, 7)).Height);
            Assert.Equal(12, ((AcadCircle)cad.AddCircle(5, 5, 12)).Radius);

            count = cad.obj_Doc.ModelSpace.Count;
            // A square with both flags set adds seven entities, and the seventh, at count + 6, is
            // a text reading 2M.
            cad.AddSquare(0, 0, 190, 95, true, true, "box");
            Assert.Equal(7, cad.obj_Doc.ModelSpace.Count - count);
            Assert.Equal("2M", ((AcadText)cad.obj_Doc.ModelSpace.Item(count + 6)).TextString);

            // The sides come back in order around the rectangle from (0, 0): the first ends at
            // (20, 0) and the third at (0, 10).
            var rectangle = (object[])cad.AddRectangle(0, 0, 20, 10, 20, 10);
            Near(new double[] { 20, 0 }, ((AcadLine)rectangle[0]).EndPoint);
            Near(new double[] { 0, 10 }, ((AcadLine)rectangle[2]).EndPoint);
            // Each x, y pair in the list gains a z of 0, so (0, 1) and (2, 3) become 0, 1, 0, 2,
            // 3, 0.
            Near(new double[] { 0, 1, 0, 2, 3, 0 }, ((AcadPolyline)cad.AddPolyline(new List<double> { 0, 1, 2, 3 }, 1)).Coordinates);
            Near(new double[] { 4, 5, 0, 6, 7, 0 }, ((AcadMLine)cad.AddMLine(new List<double> { 4, 5, 6, 7 })).Coordinates);

            count = cad.obj_Doc.ModelSpace.Count;
            // Three points are joined by two lines, and the second line ends at the last point,
            // (10, 10).
            cad.ConnectLine(new List<Point> { new Point(0, 0), new Point(10, 0), new Point(10, 10) }, 1);
            Assert.Equal(2, cad.obj_Doc.ModelSpace.Count - count);
            Near(new double[] { 10, 10 }, ((AcadLine)cad.obj_Doc.ModelSpace.Item(count + 1)).EndPoint);

            var line = (AcadLine)cad.AddLine2(0, 0, 5, 5);
            cad.SetLineTye(line, "CENTER");
            cad.SetEntityColor(line, 1);
            Assert.Equal("CENTER", line.Linetype);
            Assert.Equal((ACAD_COLOR)1, line.color);
        }

        [Fact]
        public void HiddenLinesGoOnTheTerminalsLayerAndTheWorkingLayerReturns()
        {
            // The multiline runs from (0, 0) to (0, 50), lies on TerminalsLayer and turns that
            // layer green.
            var mline = (AcadMLine)cad.AddHiddenLine(0, 0, 50, "Green", 1);
            Near(new double[] { 0, 0, 0, 0, 50, 0 }, mline.Coordinates);
            Assert.Equal("TerminalsLayer", mline.Layer);
            Assert.Equal(AcColor.acGreen, cad.obj_Doc.Layers.Item("TerminalsLayer").color);
            // AddHiddenLine2 also draws on TerminalsLayer but leaves the layer red.
            Assert.Equal("TerminalsLayer", ((AcadMLine)cad.AddHiddenLine2(0, 0, 9, 9)).Layer);
            Assert.Equal(AcColor.acRed, cad.obj_Doc.Layers.Item("TerminalsLayer").color);
            Assert.Equal("TerminalsLayer", ((AcadLine)cad.AddOneHidenLine(0, 0, 9, 0)).Layer);
            Assert.Equal("Switch110Layer", cad.obj_Doc.ActiveLayer.Name);
        }

        [Fact]
        public void AlignedDimensionsSitBesideStraightLinesOnly()
        {
            // For a horizontal pair from (100, 0) to (0, 0) with offset 30, the text sits at mid x
            // 50 and y 30. For the vertical pair below, x and y swap, giving (30, 50).
            Near(new double[] { 50, 30 }, ((AcadDimAligned)cad.AddDimAligned(new double[] { 100, 0, 0, 0 }, 30)).TextPosition);
            Near(new double[] { 30, 50 }, ((AcadDimAligned)cad.AddDimAligned(new double[] { 0, 100, 0, 0 }, 30)).TextPosition);
            int count = cad.obj_Doc.ModelSpace.Count;
            // The line is added at count and its dimension at count + 1. The dimension text lands
            // at x 100 beside the midpoint y 20 of the line from (0, 0) to (0, 40).
            cad.AddDimAligned(cad.AddLine2(0, 0, 0, 40));
            Near(new double[] { 100, 20 }, ((AcadDimAligned)cad.obj_Doc.ModelSpace.Item(count + 1)).TextPosition);
            // A slanted pair throws, with a message saying a line dimension may only be vertical
            // or horizontal.
            var e = Assert.Throws<Exception>(() => cad.AddDimAligned(new double[] { 0, 0, 10, 10 }, 30));
            Assert.Equal("直线标注，只能垂直或者横着", e.Message);
        }

        [Fact]
        public void TablesTakeTextWidthsColoursAndRows()
        {
            // Three rows of height 10 and two columns of width 40. After column 1 is widened to
            // 60, TablePosition reports width 40 + 60 = 100 and height 3 × 10 = 30 at the moved
            // point (100, 200).
            var table = (AcadTable)cad.AddTable(0, 0, 3, 2, 10, 40, false);
            cad.TableMergeCells(table, 1, 1, 0, 1);
            cad.TableSetColumnWidth(table, 1, 60);
            cad.TableCellsText(table, 2, 0, 5, "a");
            cad.TableCellsTextAndCenter(table, 2, 1, 5, "b");
            cad.TableCellsContantColor(table, 2, 0, 1);
            cad.TabelCellsDir(table, false);
            cad.TableCellsAlignment(table, 2, 0, 5);
            cad.TableMoveTo(table, 100, 200);
            Assert.Equal(new double[] { 100, 200, 100, 30 }, cad.TablePosition(table));
            // The call returns 3 and the table grows from 3 to 5 rows. Row 2 still holds b, so the
            // new rows go in below it.
            Assert.Equal(3, cad.TableRowAdd(table, 2, 10));
            Assert.Equal(5, table.Rows);
            Assert.Equal("b", table.GetText(2, 1));
            // Alignment code 5 is acMiddleCenter, colour 1 is acRed, and passing false for the
            // direction gives bottom to top.
            Assert.Equal(AcCellAlignment.acMiddleCenter, table.GetCellAlignment(2, 0));
            Assert.Equal(AcColor.acRed, table.GetCellContentColor(2, 0).ColorIndex);
            Assert.Equal((AcTableDirection)1, table.FlowDirection);
        }

        [Fact]
        public void EditsMoveTurnMirrorCopyArrayScaleAndDelete()
        {
            var line = (AcadLine)cad.AddLine2(10, 0, 20, 0);
            Assert.Same(line, cad.GetAcadEntityByObjectId(line.ObjectID.ToString()));
            cad.MoveEntity(line, 0, 5);
            Near(new double[] { 10, 5 }, line.StartPoint);
            // Turning (10, 5) by a quarter turn about the origin gives (-5, 10). The opposite turn
            // with Rolate then puts the line back at (10, 5) to (20, 5).
            cad.Rotate(line, 0, 0, Math.PI / 2);
            Near(new double[] { -5, 10 }, line.StartPoint);
            cad.Rolate(line, 0, 0, -Math.PI / 2);
            // Mirroring across the x axis from (0, 0) to (10, 0) flips (10, 5) to (10, -5).
            var mirrored = (AcadLine)cad.Mirror(line, 0, 0, 10, 0);
            Near(new double[] { 10, -5 }, mirrored.StartPoint);
            var copy = (AcadLine)cad.CopyEntity(line);
            Near(new double[] { 20, 5 }, copy.EndPoint);
            // Scaling by 2 about (10, 5) moves the end (20, 5) to 10 + 2 × 10 = 30 in x.
            cad.Scale(copy, 10, 5, 2);
            Near(new double[] { 30, 5 }, copy.EndPoint);

            int count = cad.obj_Doc.ModelSpace.Count;
            cad.Polar(line);
            cad.Rectangular(line, 2, 3, 1, 10, 20, 0);
            // Polar adds 29 entities and Rectangular adds 5.
            Assert.Equal(29 + 5, cad.obj_Doc.ModelSpace.Count - count);
            // The last new entity starts 40 to the right of and 10 above the line's (10, 5), which
            // fits the last copy of two rows 10 apart and three columns 20 apart.
            Near(new double[] { 50, 15 }, ((AcadLine)cad.obj_Doc.ModelSpace.Item(count + 33)).StartPoint);

            // Scaling everything by 2 about the origin takes the line start from (10, 5) to (20,
            // 10).
            cad.ScaleAll(0, 0, 2);
            Near(new double[] { 20, 10 }, line.StartPoint);
            // With true as the last argument, the mirrored source is removed, and looking up a
            // removed entity by its id gives null.
            cad.Mirror(mirrored, 0, 0, 0, 10, true);
            Assert.Null(cad.GetAcadEntityByObjectId(mirrored.ObjectID.ToString()));
            cad.DeleteObj(line);
            Assert.Null(cad.GetAcadEntityByObjectId(line.ObjectID.ToString()));
        }

        [Fact]
        public void WindowTakesSizeAndPlace()
        {
            cad.SetFormSize(800, 600);
            cad.SetFormLocation(10, 20);
            cad.ZoomExtents();
            cad.ZoomAll();
            // The window reports the size and place that were set, even after both zooms.
            Assert.Equal(new[] { 800, 600, 10, 20 }, new[] { cad.obj_Acad.Width, cad.obj_Acad.Height, cad.obj_Acad.WindowLeft, cad.obj_Acad.WindowTop });
        }
    }
}
