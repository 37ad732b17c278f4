using System;
using System.IO;
using Xunit;
using VALVAFEN.CAD;

// The tests share the one running AutoCAD stand-in, so they run one class at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALVAFEN.CAD.Tests
{
    /// <summary>One helper for a test class, built as a caller builds it, from an empty template
    /// drawing; building it takes about twelve seconds.</summary>
    public class HelperFixture : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "valvafen-" + Guid.NewGuid().ToString("N"));
        public readonly AutoCadHelper Cad;

        public HelperFixture()
        {
            Directory.CreateDirectory(Dir);
            string template = Path.Combine(Dir, "template.dwg");
            File.WriteAllText(template, "");
            Cad = new AutoCadHelper("drawing", template);
        }

        public void Dispose()
        {
            Cad.Dispose();
            Directory.Delete(Dir, true);
        }

        /// <summary>Asserts that the leading coordinates of a point array match, to six places.</summary>
        public static void Near(double[] expected, object actual)
        {
            var a = (double[])actual;
            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], a[i], 6);
        }
    }
}
