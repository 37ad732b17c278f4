// Stand-in for AutoCAD's block table and its blocks (Autodesk.AutoCAD.Interop.Common), which only
// a running AutoCAD provides. Model space is the block named *Model_Space, as in AutoCAD; every
// block holds its entities in memory. Only the members the library calls are present.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Autodesk.AutoCAD.Interop.Common
{
    public class AcadBlocks : IEnumerable
    {
        internal readonly List<AcadBlock> List = new List<AcadBlock>();
        internal Database Db;

        public int Count { get { return List.Count; } }

        /// <summary>By position, or by name ignoring case; an unknown name throws.</summary>
        public AcadBlock Item(object index)
        {
            string name = index as string;
            if (name == null)
                return List[Convert.ToInt32(index)];
            AcadBlock block = Find(name);
            if (block == null)
                throw new COMException("Key not found: " + name);
            return block;
        }

        /// <summary>Returns the block already holding that name, else a new empty one.</summary>
        public AcadBlock Add(object insertionPoint, string name)
        {
            AcadBlock block = Find(name);
            if (block == null)
                List.Add(block = new AcadBlock { Db = Db, name = name, Origin = ((double[])insertionPoint).Clone() });
            return block;
        }

        internal AcadBlock Find(string name)
        {
            return List.FirstOrDefault(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator GetEnumerator() { return List.ToList().GetEnumerator(); }
    }

    public class AcadBlock : AcadObject
    {
        internal readonly List<AcadEntity> Items = new List<AcadEntity>();
        internal string name;

        internal AcadBlock() : base("AcDbBlockTableRecord") { }

        /// <summary>A name another block holds is refused.</summary>
        public string Name
        {
            get { return name; }
            set
            {
                AcadBlock other = Db.Blocks.Find(value);
                if (other != null && other != this)
                    throw new COMException("Duplicate record name: " + value);
                name = value;
            }
        }

        public object Origin { get; set; }
        public int Count { get { return Items.Count; } }
        public AcadEntity Item(object index) { return Items[Convert.ToInt32(index)]; }
        /// <summary>
        /// Removes the block with no check, even *Model_Space or a block that references still
        /// point to, where AutoCAD refuses to delete such blocks.
        /// </summary>
        public override void Delete() { Db.Blocks.List.Remove(this); }

        T Add<T>(T entity, params object[] points) where T : AcadEntity
        {
            entity.Db = Db;
            entity.Owner = this;
            entity.Layer = Db.CurrentLayer;
            entity.Pts = points.Select(p => ((double[])p).Take(3).ToArray()).ToList();
            Items.Add(entity);
            return entity;
        }

        public AcadLine AddLine(object startPoint, object endPoint) { return Add(new AcadLine(), startPoint, endPoint); }
        public AcadCircle AddCircle(object center, double radius) { return Add(new AcadCircle { Radius = radius }, center); }

        public AcadArc AddArc(object center, double radius, double startAngle, double endAngle)
        {
            return Add(new AcadArc { Radius = radius, StartAngle = startAngle, EndAngle = endAngle }, center);
        }

        public AcadPolyline AddPolyline(object verticesList) { return Add(new AcadPolyline(), AcadPolyline.Vertices(verticesList).ToArray()); }
        public AcadMLine AddMLine(object vertexList) { return Add(new AcadMLine(), AcadPolyline.Vertices(vertexList).ToArray()); }

        public AcadText AddText(string textString, object insertionPoint, double height)
        {
            return Add(new AcadText { TextString = textString, Height = height }, insertionPoint);
        }

        public AcadMText AddMText(object insertionPoint, double width, string text)
        {
            return Add(new AcadMText { TextString = text, Width = width, Height = 2.5 }, insertionPoint);
        }

        public AcadDimAligned AddDimAligned(object extLine1Point, object extLine2Point, object textPosition)
        {
            return Add(new AcadDimAligned(), extLine1Point, extLine2Point, textPosition);
        }

        public AcadTable AddTable(object insertionPoint, int numRows, int numColumns, double rowHeight, double colWidth)
        {
            return Add(new AcadTable(numRows, numColumns, rowHeight, colWidth), insertionPoint);
        }

        /// <summary>Name is a block of the drawing, or a drawing file, whose model space becomes a
        /// block named after the file.</summary>
        public AcadBlockReference InsertBlock(object insertionPoint, string name, double xscale, double yscale, double zscale, double rotation)
        {
            // Only the file's model-space entities are copied; the layers, linetypes and blocks
            // they use are not brought in, whereas AutoCAD brings them in with an inserted
            // drawing.
            if (Db.Blocks.Find(name) == null && File.Exists(name))
            {
                var file = new Database(null);
                file.Read(name);
                AcadBlock block = Db.Blocks.Add(new double[3], Path.GetFileNameWithoutExtension(name));
                foreach (AcadEntity e in file.ModelSpace.Items.ToList())
                    e.CopyTo(block);
                name = block.Name;
            }
            Db.Blocks.Item(name);
            var reference = new AcadBlockReference { Name = name, XScale = xscale, YScale = yscale, ZScale = zscale, Rotation = rotation };
            return Add(reference, insertionPoint);
        }
    }

    public class AcadModelSpace : AcadBlock
    {
        internal AcadModelSpace() { }
    }
}
