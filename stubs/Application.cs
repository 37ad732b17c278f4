// Stand-in for AutoCAD's application and documents (Autodesk.AutoCAD.Interop) and for COM's lookup
// of a running program, which these machines lack: AutoCAD is not installed, and Mono's
// Marshal.GetActiveObject throws NotImplementedException. It is not AutoCAD: documents live in
// memory and are saved as plain text files. Only the members the library calls are present.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;

/// <summary>
/// Stands in for COM's running-object lookup. Being in the global namespace, it is found before
/// System.Runtime.InteropServices.Marshal by code that imports that namespace.
/// </summary>
public static class Marshal
{
    /// <summary>The one running AutoCAD stand-in, the same until it quits; unknown ProgIDs throw.</summary>
    public static object GetActiveObject(string progID)
    {
        if (progID != "AutoCAD.Application.19" && progID != "AutoCAD.Application.18")
            throw new COMException("Invalid class string: " + progID);
        return AcadApplication.Running ?? (AcadApplication.Running = new AcadApplication());
    }
}

namespace Autodesk.AutoCAD.Interop
{
    public class AcadApplication
    {
        internal static AcadApplication Running;

        internal AcadApplication()
        {
            Documents = new AcadDocuments();
        }

        public AcadDocuments Documents { get; private set; }
        public bool Visible { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int WindowLeft { get; set; }
        public int WindowTop { get; set; }

        /// <summary>There is no view to zoom.</summary>
        public void ZoomExtents() { }

        public void Quit()
        {
            Documents.Close();
            if (Running == this)
                Running = null;
        }

        public object GetInterfaceObject(string ProgID)
        {
            if (!ProgID.StartsWith("ObjectDBX.AxDbDocument."))
                throw new COMException("Problem in loading application: " + ProgID);
            return new AxDbDocument();
        }
    }

    public class AcadDocuments
    {
        internal readonly List<AcadDocument> List = new List<AcadDocument>();

        public int Count { get { return List.Count; } }

        /// <summary>A blank drawing, or a copy of the template file given.</summary>
        public AcadDocument Add(object TemplateName)
        {
            var doc = new AcadDocument(this);
            if (TemplateName is string)
                doc.Db.Read((string)TemplateName);
            List.Add(doc);
            return doc;
        }

        public AcadDocument Open(string Name)
        {
            return Add(Name);
        }

        public void Close() { List.Clear(); }
    }

    public class AcadDocument
    {
        internal readonly Database Db;
        readonly AcadDocuments documents;

        internal AcadDocument(AcadDocuments documents)
        {
            this.documents = documents;
            Db = new Database(this);
            ActiveTextStyle = new AcadTextStyle();
            SelectionSets = new AcadSelectionSets(this);
            ActiveSelectionSet = new AcadSelectionSet(this);
            UserCoordinateSystems = new AcadUCSs();
        }

        public AcadModelSpace ModelSpace { get { return Db.ModelSpace; } }
        public AcadBlocks Blocks { get { return Db.Blocks; } }
        public AcadLayers Layers { get { return Db.Layers; } }
        public AcadLineTypes Linetypes { get { return Db.Linetypes; } }
        public AcadTextStyle ActiveTextStyle { get; private set; }
        public AcadSelectionSets SelectionSets { get; private set; }
        public AcadSelectionSet ActiveSelectionSet { get; private set; }
        public AcadUCSs UserCoordinateSystems { get; private set; }

        /// <summary>New entities are drawn on this layer.</summary>
        public AcadLayer ActiveLayer
        {
            get { return Db.Layers.Item(Db.CurrentLayer); }
            set { Db.CurrentLayer = Db.Layers.Item(value.Name).Name; }
        }

        public void SaveAs(string FullFileName, object SaveAsType, object SecurityParams) { Db.Write(FullFileName); }

        /// <summary>Closes without saving.</summary>
        public void Close(object SaveChanges, object FileName) { documents.List.Remove(this); }
    }
}
