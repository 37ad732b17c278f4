/*
 * Exercises AutoCadHelper's block-library calls: building a library drawing from the allBlocks
 * block, then listing, inserting, renaming and deleting library blocks. It also covers moving,
 * exploding and scaling references, the error messages for a missing drawing or block, and saving
 * and reopening drawings. The class shares one helper from HelperFixture, so several tests read
 * counts before acting and compare differences. Each test that builds a library gives its block a
 * name of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.Interop.Common;
using Xunit;
using static VALVAFEN.CAD.Tests.HelperFixture;

namespace VALVAFEN.CAD.Tests
{
    public class BlockLibraryTests : IClassFixture<HelperFixture>
    {
        readonly HelperFixture fixture;
        readonly AutoCadHelper cad;

        public BlockLibraryTests(HelperFixture fixture)
        {
            this.fixture = fixture;
            cad = fixture.Cad;
        }

        /// <summary>Draws allBlocks, saves it and renames its block to name in the saved library; each
        /// test takes a name of its own, as the drawing keeps the blocks inserted before.</summary>
        string MakeLibrary(string name = "valve")
        {
            string library = Path.Combine(fixture.Dir, "library.dwg");
            cad.AddNewDoc();
            // The line and the circle are all the library block holds. The first test expects the
            // copied valve block to count 2, and the explode test expects two parts with the line
            // first.
            cad.AddLineToBlock(0, 0, 10, 0);
            cad.AddCircleToBlock(5, 5, 2);
            cad.SaveAs(library);
            // GetBlocksFromDwg opens the saved file as DbxDoc, the source InsertBlock takes blocks
            // from. The error test shows InsertBlock failing once DbxDoc is null.
            cad.GetBlocksFromDwg(library);
            cad.RenameBlockItemName("allBlocks", name, library);
            return library;
        }

        [Fact]
        public void ComposesAllBlocksAndInsertsLibraryBlocksIntoIt()
        {
            string library = MakeLibrary();
            cad.AddNewDoc();
            cad.AddPolylineToBlock(new List<double> { 0, 0, 5, 5 });
            cad.AddDimAlignedToBlock(new double[] { 0, 0, 50, 0 }, 10);
            cad.AddTextToBlock("t", 1, 1, 5, Math.PI);
            cad.AddLineToBlock(0, 0, 1, 1);
            cad.AddMTextToBlock(0, 0, 5, 20, "m");
            cad.AddCircleToBlock(0, 0, 3);
            var reference = (AcadBlockReference)cad.InsertBlockToBlock(100, 0, "valve");
            cad.CopyNewDocObjectToTemplateDoc(0, 0);

            AcadBlock allBlocks = cad.obj_Doc.Blocks.Item("allBlocks");
            // Seven is the six entities drawn above plus the block reference.
            Assert.Equal(7, allBlocks.Count);
            // Item 1 is the aligned dimension, the second entity added, and it is expected to
            // carry a text height of 200 after the copy.
            Assert.Equal(200, ((AcadDimAligned)allBlocks.Item(1)).TextHeight);
            Near(new double[] { 100, 0 }, reference.InsertionPoint);
            // The copy also brings the valve block definition, with the library's line and circle.
            Assert.Equal(2, cad.obj_Doc.Blocks.Item("valve").Count);
        }

        [Fact]
        public void LibraryBlocksAreListedInsertedRenamedAndDeleted()
        {
            string library = MakeLibrary("gate");
            Assert.Contains("gate", cad.GetBlockItemNames());
            // The rename leaves no block named allBlocks in the list of names.
            Assert.DoesNotContain("allBlocks", cad.GetBlockItemNames());
            var reference = (AcadBlockReference)cad.InsertBlock(300, 200, "gate");
            // The insertion point comes back with three coordinates, z being 0.
            Assert.Equal(new double[] { 300, 200, 0 }, cad.GetAcadBlockReferenceInsertionPoint(reference));

            int count = cad.obj_Doc.ModelSpace.Count;
            cad.AddBlocksFromDwg(0, 0, library);
            // Adding the whole library drawing puts exactly one new entity into model space.
            Assert.Equal(count + 1, cad.obj_Doc.ModelSpace.Count);

            cad.DeleteBlockItem("gate");
            Assert.DoesNotContain("gate", cad.GetBlockItemNames());
        }

        [Fact]
        public void BlockReferencesMoveExplodeAndScaleThroughSelectionSets()
        {
            MakeLibrary("cock");
            var reference = (AcadBlockReference)cad.InsertBlock(100, 100, "cock");
            cad.MoveBlock(reference, 400, 100);
            Assert.Equal(new double[] { 400, 100, 0 }, cad.GetEntityCoord(reference));
            object[] parts = cad.Explode(reference);
            Assert.Equal(2, parts.Length);
            // The exploded line is the library line from (0, 0) to (10, 0) shifted by the
            // insertion point (400, 100), so it ends at (410, 100).
            Near(new double[] { 410, 100 }, ((AcadLine)parts[0]).EndPoint);

            cad.CreateSelectSet("picked");
            cad.Select(reference, "picked");
            cad.ScaleSelectSet("picked");
            // Scaling the picked set takes the reference from (400, 100) to (200, 50), half of
            // each coordinate. The explode before did not remove the reference.
            Assert.Equal(new double[] { 200, 50, 0 }, cad.GetEntityCoord(reference));
            cad.ClearSelect();
            Assert.Equal(0, cad.obj_Doc.ActiveSelectionSet.Count);
        }

        [Fact]
        public void BlockErrorsNameTheirCause()
        {
            cad.DbxDoc = null;
            // With DbxDoc null, InsertBlock throws a message saying the DWG file is not loaded. A
            // missing file makes GetBlocksFromDwg report that the drawing could not be opened.
            Assert.Equal("Dwg文件未加载", Assert.Throws<Exception>(() => cad.InsertBlock(0, 0, "valve")).Message);
            Assert.Equal("打开图形失败", Assert.Throws<Exception>(() => cad.GetBlocksFromDwg(Path.Combine(fixture.Dir, "none.dwg"))).Message);
            // MakeLibrary loads a library again, so the next failure is the block lookup, whose
            // message names the missing block in brackets.
            MakeLibrary("plug");
            Assert.Equal("找不到图块：[pump]，请确认图库中存在！", Assert.Throws<Exception>(() => cad.InsertBlock(0, 0, "pump")).Message);
        }

        [Fact]
        public void SavedDrawingsOpenAgainAndTheTemplateStartsTheNext()
        {
            cad.AddLine2(1, 2, 3, 4);
            int count = cad.obj_Doc.ModelSpace.Count;
            string saved = Path.Combine(fixture.Dir, "out");
            // Save takes a folder and writes drawing.dwg into it, the name the fixture passed when
            // it built the helper.
            cad.Save(saved);
            string file = Path.Combine(saved, "drawing.dwg");
            cad.GetBlocksFromDwg(file);
            // Loading the saved file through GetBlocksFromDwg exposes its model space in DbxDoc,
            // which should hold as many entities as the live drawing.
            AcadBlock modelSpace = cad.DbxDoc.Blocks.Item("*Model_Space");
            Assert.Equal(count, modelSpace.Count);
            // Model-space items are indexed from 0, so count - 1 is the line just added, ending at
            // (3, 4).
            Near(new double[] { 3, 4 }, ((AcadLine)modelSpace.Item(count - 1)).EndPoint);

            int open = cad.obj_Acad.Documents.Count;
            cad.Open(file);
            Assert.Equal(open + 1, cad.obj_Acad.Documents.Count);

            var before = cad.obj_Doc;
            // SaveAsAndNewDoc writes next.dwg and replaces obj_Doc with a new, empty document,
            // after which SetTempDoc returns false.
            cad.SaveAsAndNewDoc(Path.Combine(fixture.Dir, "next.dwg"));
            Assert.NotSame(before, cad.obj_Doc);
            Assert.Equal(0, cad.obj_Doc.ModelSpace.Count);
            Assert.True(File.Exists(Path.Combine(fixture.Dir, "next.dwg")));
            Assert.False(cad.SetTempDoc());
        }
    }
}
