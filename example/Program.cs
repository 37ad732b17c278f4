/*
 * Drives AutoCadHelper: draws a line, circle, text and aligned dimension, calls AddNewDoc and the
 * ToBlock methods before SaveAs to library.dwg in a temp folder, loads that file's blocks and
 * inserts allBlocks at (700, 0), then saves and prints the model-space entity count.
 */
using System;
using System.IO;
using VALVAFEN.CAD;

namespace Example
{
    /// <summary>Draws a little, builds a block library, inserts a block from it and saves.</summary>
    class Program
    {
        static void Main()
        {
            string dir = Path.Combine(Path.GetTempPath(), "valvafen-example");
            Directory.CreateDirectory(dir);
            using (var cad = new AutoCadHelper("example"))
            {
                cad.AddLine2(0, 0, 600, 0);
                cad.AddCircle(300, 200, 50);
                cad.AddText("pump", 250, 300, 20);
                cad.AddDimAligned(new double[] { 0, 0, 600, 0 }, 100);

                string library = Path.Combine(dir, "library.dwg");
                cad.AddNewDoc();
                cad.AddLineToBlock(0, 0, 10, 0);
                cad.AddCircleToBlock(5, 5, 2);
                cad.SaveAs(library);
                cad.GetBlocksFromDwg(library);
                cad.InsertBlock(700, 0, "allBlocks");

                cad.Save(dir);
                Console.WriteLine("entities in model space: " + cad.obj_Doc.ModelSpace.Count);
                // The path checked pairs the folder given to Save with the name given to the
                // helper; a missing file is only reported, not thrown.
                string saved = Path.Combine(dir, "example.dwg");
                Console.WriteLine("saved: " + saved + (File.Exists(saved) ? "" : " (missing)"));
            }
        }
    }
}
