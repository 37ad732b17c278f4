/*
 * Checks the start and end of an AutoCAD session without the shared fixture. A helper built with
 * no arguments runs setup, shows the window, closes documents and quits. Disposing an
 * AutoCADConnector quits the application it reached, so the active application object afterwards
 * is a different one.
 */
using Autodesk.AutoCAD.Interop;
using Xunit;

namespace VALVAFEN.CAD.Tests
{
    public class LifecycleTests
    {
        [Fact]
        public void HelperStartsSetsUpClosesAndQuits()
        {
            var cad = new AutoCadHelper();
            Assert.Equal("ObjectDBX.AxDbDocument.19", cad.GetProId);
            cad.LoadLine();
            Assert.Equal("HIDDEN", cad.obj_Doc.Layers.Item("TerminalsLayer").Linetype);
            cad.Visible = true;
            Assert.True(cad.obj_Acad.Visible);

            AcadApplication app = cad.obj_Acad;
            int open = app.Documents.Count;
            cad.Close();
            cad.CloseAllInstance();
            // Close and CloseAllInstance together leave one document fewer than before.
            Assert.Equal(open - 1, app.Documents.Count);
            cad.Quit();
            Assert.NotSame(app, Marshal.GetActiveObject("AutoCAD.Application.19"));
            cad.Dispose();
        }

        [Fact]
        public void DisposingTheConnectorQuitsTheApplication()
        {
            var connector = new AutoCADConnector("AutoCAD.Application.19");
            AcadApplication app = connector.Application;
            Assert.Same(app, Marshal.GetActiveObject("AutoCAD.Application.19"));
            connector.Dispose();
            Assert.NotSame(app, Marshal.GetActiveObject("AutoCAD.Application.19"));
        }
    }
}
